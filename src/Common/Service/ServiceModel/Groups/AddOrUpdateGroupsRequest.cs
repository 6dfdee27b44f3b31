using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Groups
{
    /// <summary>
    /// Stores the group with its lines: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateGroupsRequest : IReturn<AddOrUpdateGroupsResponse>
    {
        public AddOrUpdateGroupsRequest(GroupsModel groupsModel)
        {
            GroupsModel = groupsModel;
        }

        public GroupsModel GroupsModel { get; set; }
    }
}
