/*
 * Reply to GetServerSlavesCountRequest; Count holds the number of matching slave servers.
 */
namespace Common.Service.ServiceModel.ServerSlaves
{
    public class GetServerSlavesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
