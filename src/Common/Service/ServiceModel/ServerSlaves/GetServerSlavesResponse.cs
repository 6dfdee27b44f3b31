/*
 * Reply to GetServerSlavesRequest, carrying the slave servers that match its filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ServerSlaves
{
    public class GetServerSlavesResponse : ResponseBase
    {
        public ServerSlaveModel[] ServerSlaves { get; set; }
    }
}
