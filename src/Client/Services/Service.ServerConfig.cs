using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.ServerConfig;

namespace Client.Services
{
    public partial class Service
    {
        #region ServerConfig

        /// <summary>
        /// The server's configuration, or null when the call fails.
        /// </summary>
        public ServerConfigModel GetServerConfig(ServerConfigFilter filter)
        {
            return post(new GetServerConfigRequest(filter))?.ServerConfig;
        }

        /// <summary>
        /// Stores the configuration and returns it as stored, or null when the save failed.
        /// </summary>
        public ServerConfigModel AddOrUpdateServerConfig(ServerConfigModel serverConfig)
        {
            return post(new AddOrUpdateServerConfigRequest(serverConfig))?.ServerConfig;
        }

        #endregion ServerConfig
    }
}
