/*
 * Reply to GetServerSlaveRequest, carrying the slave server asked for by ID.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ServerSlaves
{
    public class GetServerSlaveResponse : ResponseBase
    {
        public ServerSlaveModel ServerSlaveModel { get; set; }
    }
}
