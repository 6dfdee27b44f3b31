using ServiceStack;

namespace Common.Service.ServiceModel.ServerSlaves
{
    /// <summary>
    /// Asks for the slave server with the ID.
    /// </summary>
    public class GetServerSlaveRequest : IReturn<GetServerSlaveResponse>
    {
        public GetServerSlaveRequest(long iD)
        {
            ID = iD;
        }

        public long ID { get; set; }
    }
}
