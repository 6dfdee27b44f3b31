/*
 * The request's IReturn names GetServerConfigResponse as its reply, and the ServerConfigFilter
 * passed in is sent unchanged as Filter.
 */
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ServerConfig
{
    /// <summary>
    /// The server's configuration.
    /// </summary>
    public class GetServerConfigRequest : IReturn<GetServerConfigResponse>
    {
        public GetServerConfigRequest(ServerConfigFilter filter)
        {
            Filter = filter;
        }

        public ServerConfigFilter Filter { get; set; }
    }
}
