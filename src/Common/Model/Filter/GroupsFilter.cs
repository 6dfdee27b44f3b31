using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Which groups a list asks for; a null or empty criterion does not filter.
    /// </summary>
    public class GroupsFilter : GenericFilter
    {
        public GroupsFilter()
        {
        }

        /// <param name="groupsType">The type of the groups asked for.</param>
        /// <param name="warehouseId">The warehouse the groups belong to; null does not filter.</param>
        /// <param name="includeAll">True asks for every group of the type, whatever the other criteria.</param>
        /// <param name="groupName">Part of the group name; empty does not filter.</param>
        public GroupsFilter(GroupsType groupsType, long? warehouseId = null, bool includeAll = false, string groupName = "", bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            GroupsType = groupsType;
            WarehouseId = warehouseId;
            IncludeAll = includeAll;
            GroupName = groupName;
        }

        public GroupsType? GroupsType { get; set; }

        public long? WarehouseId { get; set; }

        public bool IncludeAll { get; set; }

        public string GroupCode { get; set; }

        public string GroupName { get; set; }
    }
}
