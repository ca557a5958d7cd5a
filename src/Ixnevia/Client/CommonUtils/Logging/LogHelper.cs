/*
 * Builds loggers that prefix each message with its level and write it as one line to standard
 * error. Whether verbose lines appear is fixed once, when the logger is created.
 */
using System;

namespace IxneVia.Client.CommonUtils.Logging
{
    /// <summary>
    /// Hands out loggers that write each line, with its level, to standard error.
    /// </summary>
    public static class LogHelper
    {
        /// <param name="verbose">Whether verbose lines are written.</param>
        public static ILogger GetLogger(bool verbose)
        {
            return new StandardErrorLogger(verbose);
        }

        private class StandardErrorLogger : ILogger
        {
            private readonly bool _verbose;

            public StandardErrorLogger(bool verbose)
            {
                _verbose = verbose;
            }

            public void LogVerbose(string format, params object[] args)
            {
                // The format is applied only when verbose is on, so a mismatched format string
                // raises FormatException only then.
                if (_verbose)
                {
                    Write("VERBOSE", string.Format(format, args));
                }
            }

            public void LogError(string message)
            {
                Write("ERROR", message);
            }

            public void LogErrorEx(string message, Exception exception)
            {
                // Only the exception's Message is kept, e.g. "ERROR: save failed: denied"; its
                // type and stack trace are dropped.
                Write("ERROR", message + ": " + exception.Message);
            }

            private static void Write(string level, string message)
            {
                Console.Error.WriteLine(level + ": " + message);
            }
        }
    }
}
