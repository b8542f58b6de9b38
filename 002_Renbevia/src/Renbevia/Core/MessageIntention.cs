namespace Renbevia.Core
{
    public enum MessageIntention
    {
        Neutral,
        Info,
        Warning,
        Error,
    }
}
