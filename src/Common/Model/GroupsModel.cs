using System.Collections.Generic;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A group of one type (of items, suppliers ...) with its members.
    /// </summary>
    public class GroupsModel : Models
    {
        public GroupsModel()
        {
        }

        public GroupsModel(GroupsType groupsType)
        {
            GroupsType = groupsType;
        }

        public GroupsType GroupsType { get; set; }

        public string GroupCode { get; set; }

        public string GroupName { get; set; }

        /// <summary>
        /// Set on a group that came from head office; null on a group made on this server.
        /// </summary>
        public long? ServerID { get; set; }

        /// <summary>
        /// The numbering series the group code was taken from.
        /// </summary>
        public long? NumerationID { get; set; }

        /// <summary>
        /// Whether the group is to be sent to the other servers.
        /// </summary>
        public bool ToSend { get; set; }

        public List<GroupLinesModel> GroupLinesModel { get; set; } = new List<GroupLinesModel>();
    }
}
