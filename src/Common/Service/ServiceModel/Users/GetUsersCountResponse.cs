/*
 * Reply to GetUsersCountRequest; Count holds the number of matching users.
 */
namespace Common.Service.ServiceModel.Users
{
    public class GetUsersCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
