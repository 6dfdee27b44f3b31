using System;
using Common.Helper;
using Common.Service.ServiceModel;
using CR_ClientManagerService;
using ServiceStack;

namespace Client.Services
{
    /// <summary>
    /// The client's way to the server: every read and write of the pages goes through one method
    /// here, which posts one request over the connection's client. The methods are split by area
    /// into the Service.*.cs files. A call that fails (the post throws, or the server answers that
    /// it did not carry the request out) is logged and returns the value its callers test for.
    /// </summary>
    public partial class Service
    {
        private readonly ClientManagerService _client;

        public Service(ClientManagerService client)
        {
            _client = client;
        }

        /// <summary>
        /// Posts the request and returns the server's answer, or null (logged) when the post
        /// throws, the server sends nothing, or its answer says it did not carry the request out.
        /// </summary>
        private TResponse post<TResponse>(IReturn<TResponse> request) where TResponse : ResponseBase
        {
            TResponse response = send(request, out _);
            return response != null && response.Result ? response : null;
        }

        /// <summary>
        /// Posts the request and returns the server's answer as it came (null when none came),
        /// with the exception the post threw in error (null when it threw none). An answer that
        /// says the request was not carried out, a missing one and an exception are logged.
        /// </summary>
        private TResponse send<TResponse>(IReturn<TResponse> request, out Exception error) where TResponse : ResponseBase
        {
            error = null;
            try
            {
                TResponse response = _client.EncryptedClient.Post(request);
                if (response == null || !response.Result)
                {
                    Logger.Error($"{request.GetType().Name}: the server did not carry out the request.");
                }
                return response;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 0, request.GetType().Name);
                error = ex;
                return null;
            }
        }
    }
}
