using Common.Enum;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Maps the records of one kind with the given ids to the given slave servers
    /// (Service.AssignServerSlave); false means the assignment failed.
    /// </summary>
    public delegate bool AssignServerSlave(EntityType entityType, long[] ids, long[] serverSlaveIds);
}
