using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ServerSlaves
{
    /// <summary>
    /// Asks for the slave servers that match the filter.
    /// </summary>
    public class GetServerSlavesRequest : IReturn<GetServerSlavesResponse>
    {
        public GetServerSlavesRequest(ServerSlaveFilter filter)
        {
            Filter = filter;
        }

        public ServerSlaveFilter Filter { get; set; }
    }
}
