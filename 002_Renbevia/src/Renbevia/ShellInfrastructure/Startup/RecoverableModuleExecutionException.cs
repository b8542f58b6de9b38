using System;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// A module could not be launched or run, and the shell goes on.
    /// </summary>
    public class RecoverableModuleExecutionException : BaseException
    {
        public RecoverableModuleExecutionException(string message)
            : base(message)
        {
        }

        public RecoverableModuleExecutionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
