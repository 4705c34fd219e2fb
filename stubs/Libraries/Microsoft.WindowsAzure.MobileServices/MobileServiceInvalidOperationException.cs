// Stand-in for Microsoft.WindowsAzure.MobileServices.MobileServiceInvalidOperationException: a call that got a non-success status.
using System;
using System.Net.Http;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response)
            : base(message)
        {
            Request = request;
            Response = response;
        }

        public HttpRequestMessage Request { get; }

        public HttpResponseMessage Response { get; }
    }
}
