// Stands in for ServiceStack's WebServiceException (ServiceStack.Client), which NuGet does not serve
// in a form usable here: thrown when the server answers a request with an error status.
using System;

namespace ServiceStack
{
    public class WebServiceException : Exception
    {
        public WebServiceException(int statusCode, ResponseStatus responseStatus, string message)
            : base(message)
        {
            StatusCode = statusCode;
            ResponseStatus = responseStatus;
        }

        public int StatusCode { get; }

        public ResponseStatus ResponseStatus { get; }
    }
}
