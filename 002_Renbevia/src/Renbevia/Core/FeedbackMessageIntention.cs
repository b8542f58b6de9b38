namespace Renbevia.Core
{
    public enum FeedbackMessageIntention
    {
        Question,
        Warning,
    }
}
