/*
 * Registration request and reply, plus the country list reply whose ResObj entries are id and name
 * pairs.
 */
using System;
using System.Collections.Generic;

namespace SmartAC.Models.Userservices
{
    /// <summary>
    /// Registration, password reset and change, and the country list.
    /// </summary>
    public class UserRegistrationModel
    {
        public class UserRegistrationRequest
        {
            public string EmailId { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
            public int CountryId { get; set; }
            public Guid BrandId { get; set; }
        }

        public class UserRegistrationResponse
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
        }

        /// <summary>
        /// Unlike the registration reply, this one carries a payload.
        /// </summary>
        public class GetCountryListResponse
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
            public IEnumerable<ResObj> ResObj { get; set; }
        }

        /// <summary>
        /// Nested in UserRegistrationModel, so it is a different type from the ResObj classes of
        /// the login and e-mail check namespaces.
        /// </summary>
        public class ResObj
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }
    }
}
