using System;
using Common.Enum;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.ServerSlaves;

namespace Client.Services
{
    public partial class Service
    {
        #region ServerSlaves

        /// <summary>
        /// The slave servers that match the filter; an empty array when the call fails, so the
        /// wizards draw no server to map to.
        /// </summary>
        public ServerSlaveModel[] GetServerSlaves(ServerSlaveFilter filter)
        {
            return post(new GetServerSlavesRequest(filter))?.ServerSlaves ?? Array.Empty<ServerSlaveModel>();
        }

        /// <summary>
        /// Maps the records of one kind with the given ids to the given slave servers; true when
        /// the server did it.
        /// </summary>
        public bool AssignServerSlave(EntityType entityType, long[] ids, long[] serverSlaveIds)
        {
            return post(new AssignServerSlaveRequest(entityType, ids, serverSlaveIds)) != null;
        }

        /// <summary>
        /// How many slave servers match the filter; 0 when the call fails.
        /// </summary>
        public int GetServerSlavesCount(ServerSlaveFilter filter)
        {
            return post(new GetServerSlavesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The slave server of the ID, or null when the call fails.
        /// </summary>
        public ServerSlaveModel GetServerSlave(long id)
        {
            return post(new GetServerSlaveRequest(id))?.ServerSlaveModel;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteServerSlaves(ServerSlaveModel[] serverSlaves)
        {
            return post(new DeleteServerSlavesRequest(serverSlaves)) != null;
        }

        /// <summary>
        /// The server's answer with the slave server as stored; its Result is false when the save
        /// failed.
        /// </summary>
        public AddOrUpdateServerSlaveResponse AddOrUpdateServerSlave(ServerSlaveModel serverSlave)
        {
            return post(new AddOrUpdateServerSlaveRequest(serverSlave)) ?? new AddOrUpdateServerSlaveResponse();
        }

        #endregion ServerSlaves
    }
}
