/*
 * Answer to GetServerConfigRequest, returning a single ServerConfigModel rather than an array.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ServerConfig
{
    public class GetServerConfigResponse : ResponseBase
    {
        public ServerConfigModel ServerConfig { get; set; }
    }
}
