// Stands in for ServiceStack's ResponseStatus (ServiceStack.Interfaces), which NuGet does not serve
// in a form usable here: the error a server reports with its answer.
namespace ServiceStack
{
    public class ResponseStatus
    {
        public string ErrorCode { get; set; }

        public string Message { get; set; }
    }
}
