using System;
using System.Text;

namespace Renbevia.Core
{
    public static class CommonHelpers
    {
        /// <summary>
        /// The messages of the exception and its inner exceptions, one per line.
        /// </summary>
        public static string GetExceptionMessageIncludingInnerExceptions(this Exception exception)
        {
            var messages = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (messages.Length > 0)
                {
                    messages.AppendLine();
                }

                messages.Append(current.Message);
            }

            return messages.ToString();
        }
    }
}
