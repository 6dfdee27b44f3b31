/*
 * Carries the matching groups, one page of them when the filter sets one.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Groups
{
    public class GetGroupsResponse : ResponseBase
    {
        public GroupsModel[] Groups { get; set; }
    }
}
