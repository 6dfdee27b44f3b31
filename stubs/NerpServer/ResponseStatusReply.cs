// Part of the stand-in for the enterprise management server (see StandInServer.cs).
namespace NerpServer
{
    /// <summary>
    /// The error the stand-in reports with an error status, under the JSON name ResponseStatus.
    /// </summary>
    public class ResponseStatusReply
    {
        public string ErrorCode { get; set; }

        public string Message { get; set; }
    }
}
