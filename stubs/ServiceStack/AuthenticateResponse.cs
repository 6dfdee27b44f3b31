// Stands in for ServiceStack's AuthenticateResponse (ServiceStack.Interfaces), which NuGet does not
// serve in a form usable here: the server's answer to an Authenticate request.
namespace ServiceStack
{
    public class AuthenticateResponse
    {
        public ResponseStatus ResponseStatus { get; set; }
    }
}
