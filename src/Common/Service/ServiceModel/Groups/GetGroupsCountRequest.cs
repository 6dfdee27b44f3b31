using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Groups
{
    /// <summary>
    /// Asks how many groups match the filter (its page is not applied).
    /// </summary>
    public class GetGroupsCountRequest : IReturn<GetGroupsCountResponse>
    {
        public GetGroupsCountRequest(GroupsFilter filter)
        {
            Filter = filter;
        }

        public GroupsFilter Filter { get; set; }
    }
}
