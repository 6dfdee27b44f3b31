// Part of the stand-in for the enterprise management server (see StandInServer.cs).
namespace NerpServer
{
    /// <summary>
    /// The answer to a LoginRequest.
    /// </summary>
    public class LoginReply
    {
        public bool Result { get; set; }

        public TokenReply Token { get; set; }
    }
}
