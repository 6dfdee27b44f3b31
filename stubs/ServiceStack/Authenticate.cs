// Stands in for ServiceStack's Authenticate request (ServiceStack.Interfaces), which NuGet does not
// serve in a form usable here: the credentials the client posts before anything else.
namespace ServiceStack
{
    public class Authenticate : IReturn<AuthenticateResponse>
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
