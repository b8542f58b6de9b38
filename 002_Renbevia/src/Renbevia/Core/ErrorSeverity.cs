namespace Renbevia.Core
{
    public enum ErrorSeverity
    {
        DebugMessage,
        Normal,
        Information,
        Warning,
        Error,
        Critical,
        HighImportance,
    }
}
