/*
 * Declares one logging call that takes an EventLevel, a message and a stack trace.
 */
using System;

namespace SmartAC.Interfaces.LoggingService
{
    public enum EventLevel
    {
        Info, Error, Exception, SendorReceive, ACAdapterAddornot,Temperature
    }

    public interface ILogger
    {
        void LogEvent(EventLevel level, string errorMessage, string stackTrace);
    }
}
