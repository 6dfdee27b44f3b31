/*
 * Request to delete the users in the array; through ServiceStack's IReturn it declares
 * DeleteUsersResponse as its reply.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Users
{
    /// <summary>
    /// Deletes the users given.
    /// </summary>
    public class DeleteUsersRequest : IReturn<DeleteUsersResponse>
    {
        public DeleteUsersRequest(UserModel[] users)
        {
            Users = users;
        }

        public UserModel[] Users { get; set; }
    }
}
