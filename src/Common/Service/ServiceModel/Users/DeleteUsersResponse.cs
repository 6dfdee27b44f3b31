/*
 * Reply to DeleteUsersRequest, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Users
{
    public class DeleteUsersResponse : ResponseBase
    {
    }
}
