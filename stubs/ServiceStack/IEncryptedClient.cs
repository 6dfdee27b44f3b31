// Stands in for ServiceStack's encrypted service client interface (ServiceStack.Client), which NuGet
// does not serve in a form usable here. The replacement posts the request as plain JSON over HTTP.
namespace ServiceStack
{
    public interface IEncryptedClient
    {
        /// <summary>
        /// Posts the request and returns the server's typed answer. An answer with an error status
        /// throws a <see cref="WebServiceException"/>; a server that cannot be reached throws the
        /// transport's exception.
        /// </summary>
        TResponse Post<TResponse>(IReturn<TResponse> request);
    }
}
