/*
 * Request and reply types of the consumer settings calls; TimeZoneModel comes in through the
 * static using of TimeZoneServices.
 */
using System.Collections.Generic;
using static SmartAC.Models.TimeZoneServices;

namespace SmartAC.Models.Userservices
{
    /// <summary>
    /// Consumer settings: the time zone list and the saved time zone.
    /// </summary>
    public class UserSettingsModel
    {
        public class GetConsumerSettingResponse
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
            public ConsumerSettingResObj ResObj { get; set; }
        }

        /// <summary>
        /// The settings reply nests the zone list one level down under TimeZoneDetails, while
        /// GetTimeZoneListResponse puts the list straight in ResObj.
        /// </summary>
        public class ConsumerSettingResObj
        {
            public List<TimeZoneModel> TimeZoneDetails { get; set; }
        }

        /// <summary>
        /// Only two strings are sent: the consumer master id and a time zone id.
        /// </summary>
        public class SaveConsumerSettingsRequest
        {
            public string ConsumerMasterId { get; set; }
            public string TimeZoneId { get; set; }
        }

        public class SaveConsumerSettingsResponse
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
        }

        public class GetTimeZoneListResponse
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
            public List<TimeZoneModel> ResObj { get; set; }
        }
    }
}
