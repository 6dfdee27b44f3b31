/*
 * Returns the stored group, with a MessageCode and the MessageParams that go with it.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Groups
{
    public class AddOrUpdateGroupsResponse : ResponseBase
    {
        public GroupsModel GroupsModel { get; set; }

        public int MessageCode { get; set; }

        public string[] MessageParams { get; set; }
    }
}
