/*
 * Holds the request and response shapes for two calls. One registers the phone under a user name
 * and returns connection details for the device; the other maps an AC to a consumer and returns a
 * bool result. Both responses share the IsSuccess, Message and StatusCode envelope.
 */
using System;

namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Register Mobile Device Service Model
    /// </summary>
    public class RegisterMobileDeviceModel
    {
        #region Register Mobile Device Request
        /// <summary>
        /// Register Mobile Device data Request
        /// </summary>
        public class RegisterMobileDeviceReqObj
        {
            public string DeviceID { get; set; }
            public string DeviceType { get; set; }
            public string UserName { get; set; }
        }
        #endregion

        #region Register Mobie Device Response
        /// <summary>
        /// Register Mobie Device Response
        /// </summary>
        public class RegisterMobileDeviceRespObj
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
            /// <summary>
            /// Null when the response body carries no ResObj, so read IsSuccess and test for null
            /// before using the details.
            /// </summary>
            public MobileDeviceDetails ResObj { get; set; }
        }
        #endregion

        #region Consumer AC Mapping Request
        /// <summary>
        /// Consumer AC Mapping Request
        /// </summary>
        public class ConsumerACMappingReqObj
        {
            public string ConsumerId { get; set; }
            public string ConsumerMasterId { get; set; }
            public string ACId { get; set; }
        }
        #endregion

        #region Consumer AC Mapping Response
        /// <summary>
        /// Consumer AC Mapping Response
        /// </summary>
        public class ConsumerACMappingRespObj
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
            /// <summary>
            /// Here ResObj is a bool, unlike the object in RegisterMobileDeviceRespObj, and a
            /// missing value reads as false.
            /// </summary>
            public bool ResObj { get; set; }
        }
        #endregion

        #region Mobile Device Details
        /// <summary>
        /// Mobile Device Details
        /// </summary>
        public class MobileDeviceDetails
        {
            public string DeviceId { get; set; }
            public string HostName { get; set; }
            /// <summary>
            /// PrimaryKey, SecondaryKey and SasToken are held as plain strings, exactly as
            /// received.
            /// </summary>
            public string PrimaryKey { get; set; }
            public string SecondaryKey { get; set; }
            public string SasToken { get; set; }
            /// <summary>
            /// Not nullable, so an absent date reads as DateTime.MinValue.
            /// </summary>
            public DateTime RegisterDate { get; set; }
        }
        #endregion
    }
}
