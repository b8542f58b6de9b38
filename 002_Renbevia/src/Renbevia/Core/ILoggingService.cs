using System.Runtime.CompilerServices;

namespace Renbevia.Core
{
    public interface ILoggingService
    {
        void Log(string message, ErrorSeverity severity = ErrorSeverity.Normal, [CallerMemberName] string callerMemberName = "");
    }
}
