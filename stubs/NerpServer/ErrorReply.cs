// Part of the stand-in for the enterprise management server (see StandInServer.cs).
namespace NerpServer
{
    /// <summary>
    /// The body of every answer with an error status.
    /// </summary>
    public class ErrorReply
    {
        public ResponseStatusReply ResponseStatus { get; set; }
    }
}
