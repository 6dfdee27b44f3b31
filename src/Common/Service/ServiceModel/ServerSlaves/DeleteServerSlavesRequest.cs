/*
 * Request to delete the slave servers in the array; through ServiceStack's IReturn it declares
 * DeleteServerSlavesResponse as its typed reply.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ServerSlaves
{
    /// <summary>
    /// Deletes the slave servers given.
    /// </summary>
    public class DeleteServerSlavesRequest : IReturn<DeleteServerSlavesResponse>
    {
        public DeleteServerSlavesRequest(ServerSlaveModel[] serverSlaves)
        {
            ServerSlaves = serverSlaves;
        }

        public ServerSlaveModel[] ServerSlaves { get; set; }
    }
}
