/*
 * Login request and reply; on success ResObj carries the consumer ids, the country, the access
 * token and its lifetime.
 */
using System;

namespace SmartAC.Models.Userservices.UserLoginModel
{
    public class UserLoginRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public Guid BrandId { get; set; }
    }

    public class UserLoginResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
        /// <summary>
        /// Set by the client from expires_in when the login succeeds.
        /// </summary>
        public DateTime ExpirationTime { get; set; }
        public ResObj ResObj { get; set; }
    }

    /// <summary>
    /// Its lower-case and underscore names are the property names used for the JSON; this ResObj is
    /// a separate type from the same-named classes in the other Userservices namespaces.
    /// </summary>
    public class ResObj
    {
        public string consumerId { get; set; }
        public string consumerMasterId { get; set; }
        public int countryId { get; set; }
        public string access_token { get; set; }
        public double expires_in { get; set; }
    }
}
