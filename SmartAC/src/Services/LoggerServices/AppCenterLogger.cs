/*
 * Sends log entries to App Center Analytics as custom events through one lazily created shared
 * instance.
 */
using Microsoft.AppCenter.Analytics;
using SmartAC.Interfaces.LoggingService;
using System.Collections.Generic;

namespace SmartAC.Services.LoggerServices
{
    public class AppCenterLogger : ILogger
    {
        private static AppCenterLogger _instance;
        private static object syncObject = new object();

        private AppCenterLogger()
        {
        }

        /// <summary>
        /// The outer null test skips the lock once the instance exists, and the inner test stops
        /// two threads that both saw null from each creating a logger.
        /// </summary>
        public static AppCenterLogger Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncObject)
                    {
                        if (_instance == null) _instance = new AppCenterLogger();
                        return _instance;
                    }
                }
                else
                {
                    return _instance;
                }
            }
        }

        /// <summary>
        /// The event is named after the level's enum name, and its single property uses
        /// errorMessage as the key and stackTrace as the value.
        /// </summary>
        void ILogger.LogEvent(EventLevel level, string errorMessage, string stackTrace)
        {
            Analytics.TrackEvent(level.ToString(), new Dictionary<string, string>
            {{errorMessage, stackTrace}});
        }
    }
}
