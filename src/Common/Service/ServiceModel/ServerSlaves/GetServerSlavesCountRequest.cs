using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ServerSlaves
{
    /// <summary>
    /// Asks how many slave servers match the filter (its page is not applied).
    /// </summary>
    public class GetServerSlavesCountRequest : IReturn<GetServerSlavesCountResponse>
    {
        public GetServerSlavesCountRequest(ServerSlaveFilter filter)
        {
            Filter = filter;
        }

        public ServerSlaveFilter Filter { get; set; }
    }
}
