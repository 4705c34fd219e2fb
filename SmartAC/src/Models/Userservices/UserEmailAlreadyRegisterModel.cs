using System;

namespace SmartAC.Models.Userservices.UserEmailAlreadyRegisterModel
{
    public class UserEmailAlreadyRegisterRequest
    {
        public string emailId { get; set; }
        public Guid BrandId { get; set; }
    }

    public class UserEmailAlreadyRegisterResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
        public ResObj ResObj { get; set; }
    }

    /// <summary>
    /// CountryId 0: the e-mail is registered; -1: its country is to be asked.
    /// </summary>
    public class ResObj
    {
        public int CountryId { get; set; }
        public string CountryName { get; set; }
    }
}
