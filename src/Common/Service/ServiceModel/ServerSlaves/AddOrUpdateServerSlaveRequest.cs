using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ServerSlaves
{
    /// <summary>
    /// Stores the slave server: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateServerSlaveRequest : IReturn<AddOrUpdateServerSlaveResponse>
    {
        public AddOrUpdateServerSlaveRequest(ServerSlaveModel serverSlaveModel)
        {
            ServerSlaveModel = serverSlaveModel;
        }

        public ServerSlaveModel ServerSlaveModel { get; set; }
    }
}
