// Stands in for ServiceStack's IReturn<T> (ServiceStack.Interfaces), which NuGet does not serve in a
// form usable here: it marks a request DTO with the type of the response the server answers with.
namespace ServiceStack
{
    public interface IReturn<T>
    {
    }
}
