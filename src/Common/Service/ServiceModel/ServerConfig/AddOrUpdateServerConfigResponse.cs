/*
 * Answer to AddOrUpdateServerConfigRequest, returning the configuration in ServerConfig.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ServerConfig
{
    public class AddOrUpdateServerConfigResponse : ResponseBase
    {
        public ServerConfigModel ServerConfig { get; set; }
    }
}
