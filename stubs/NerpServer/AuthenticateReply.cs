// Part of the stand-in for the enterprise management server (see StandInServer.cs).
namespace NerpServer
{
    /// <summary>
    /// The answer to an Authenticate request: the user the stand-in accepted.
    /// </summary>
    public class AuthenticateReply
    {
        public string UserName { get; set; }
    }
}
