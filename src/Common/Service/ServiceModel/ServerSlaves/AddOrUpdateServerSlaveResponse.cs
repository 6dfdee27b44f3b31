/*
 * Answer to AddOrUpdateServerSlaveRequest, returning the slave server in ServerSlaveModel.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ServerSlaves
{
    public class AddOrUpdateServerSlaveResponse : ResponseBase
    {
        public ServerSlaveModel ServerSlaveModel { get; set; }
    }
}
