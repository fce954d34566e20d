/*
 * Exception that carries a CommandRunnerExceptionStatus beside its message and can wrap an inner
 * exception. Program catches it, prints the message and exits with code 1.
 */
using System;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public class CommandRunnerException : Exception
    {
        public CommandRunnerException(CommandRunnerExceptionStatus status, string message)
            : base(message)
        {
            Status = status;
        }

        public CommandRunnerException(CommandRunnerExceptionStatus status, string message, Exception innerException)
            : base(message, innerException)
        {
            Status = status;
        }

        public CommandRunnerExceptionStatus Status { get; private set; }
    }
}
