/*
 * Carries the one requested group, with its lines, in GroupsModel.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Groups
{
    public class GetGroupResponse : ResponseBase
    {
        public GroupsModel GroupsModel { get; set; }
    }
}
