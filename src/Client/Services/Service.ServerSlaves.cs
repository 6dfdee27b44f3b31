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

        #endregion ServerSlaves
    }
}
