/*
 * Logging contract covering formatted verbose lines, plain errors and errors with an exception.
 */
using System;

namespace IxneVia.Client.CommonUtils.Logging
{
    public interface ILogger
    {
        void LogVerbose(string format, params object[] args);

        void LogError(string message);

        void LogErrorEx(string message, Exception exception);
    }
}
