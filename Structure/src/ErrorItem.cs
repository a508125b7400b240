/*
 * Pairs an exception with a user message, either of which may be absent, both fixed once
 * constructed.
 */
namespace Structure
{
    using System;

    public class ErrorItem
    {
        public ErrorItem(Exception exception, string message)
        {
            // Throws only when both are missing: a null, empty or whitespace message plus a null
            // exception.
            if (string.IsNullOrWhiteSpace(message) && exception == null)
            {
                throw new ArgumentException("At least one argument must be set.");
            }

            this.Exception = exception;
            this.UserMessage = message;
        }

        public Exception Exception { get; private set; }
        public string UserMessage { get; private set; }
    }
}
