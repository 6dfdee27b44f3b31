using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Users
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateUserRequest : IReturn<AddOrUpdateUserResponse>
    {
        public AddOrUpdateUserRequest(UserModel user)
        {
            User = user;
        }

        public UserModel User { get; set; }
    }
}
