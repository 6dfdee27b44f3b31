using Common.Model;
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Groups
{
    /// <summary>
    /// Asks for the groups that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetGroupsRequest : IReturn<GetGroupsResponse>
    {
        public GetGroupsRequest(GroupsFilter filter)
        {
            Filter = filter;
        }

        public GroupsFilter Filter { get; set; }
    }
}
