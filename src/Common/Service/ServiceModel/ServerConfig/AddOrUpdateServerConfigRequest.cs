/*
 * The request's IReturn names AddOrUpdateServerConfigResponse as its reply, and the whole
 * ServerConfigModel is sent with no separate ID or key beside it.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ServerConfig
{
    /// <summary>
    /// Stores the server's configuration.
    /// </summary>
    public class AddOrUpdateServerConfigRequest : IReturn<AddOrUpdateServerConfigResponse>
    {
        public AddOrUpdateServerConfigRequest(ServerConfigModel serverConfig)
        {
            ServerConfig = serverConfig;
        }

        public ServerConfigModel ServerConfig { get; set; }
    }
}
