/*
 * Request and reply of account deletion; the request sends e-mail, user name and password together
 * with the consumer id and brand id, and the reply carries no payload.
 */
using System;

namespace SmartAC.Models.Userservices
{
    public class UserDeletionModel
    {
        public class UserDeletionRequest
        {
            public string ConsumerId { get; set; }
            public string EmailId { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
            public Guid BrandId { get; set; }
        }

        public class UserDeletionResponse
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
        }
    }
}
