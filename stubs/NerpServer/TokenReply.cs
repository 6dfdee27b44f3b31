// Part of the stand-in for the enterprise management server (see StandInServer.cs).
namespace NerpServer
{
    /// <summary>
    /// The login token the stand-in grants. It has no License field at all: the stand-in never
    /// hands out a licence, so the client refuses the login.
    /// </summary>
    public class TokenReply
    {
        public int ClientVersion { get; set; }
    }
}
