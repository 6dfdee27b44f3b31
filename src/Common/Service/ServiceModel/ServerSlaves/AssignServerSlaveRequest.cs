using Common.Enum;
using ServiceStack;

namespace Common.Service.ServiceModel.ServerSlaves
{
    /// <summary>
    /// Maps the records of one kind with the given ids to the given slave servers.
    /// </summary>
    public class AssignServerSlaveRequest : IReturn<AssignServerSlaveResponse>
    {
        public AssignServerSlaveRequest(EntityType entityType, long[] ids, long[] serverSlaveIds)
        {
            EntityType = entityType;
            Ids = ids;
            ServerSlaveIds = serverSlaveIds;
        }

        public EntityType EntityType { get; set; }

        public long[] Ids { get; set; }

        public long[] ServerSlaveIds { get; set; }
    }
}
