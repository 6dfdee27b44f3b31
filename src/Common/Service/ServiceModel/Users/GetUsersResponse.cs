/*
 * Reply to GetUsersRequest, carrying the users that match its filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Users
{
    public class GetUsersResponse : ResponseBase
    {
        public UserModel[] Users { get; set; }
    }
}
