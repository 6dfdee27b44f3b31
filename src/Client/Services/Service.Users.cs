using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Users;

namespace Client.Services
{
    public partial class Service
    {
        #region Users

        /// <summary>
        /// The users that match the filter (one page of them when the filter carries one),
        /// or null when the call fails.
        /// </summary>
        public UserModel[] GetUsers(UsersFilter filter)
        {
            return post(new GetUsersRequest(filter))?.Users;
        }

        /// <summary>
        /// How many users match the filter; 0 when the call fails.
        /// </summary>
        public int GetUsersCount(UsersFilter filter)
        {
            return post(new GetUsersCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteUsers(UserModel[] users)
        {
            return post(new DeleteUsersRequest(users)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public UserModel AddOrUpdate(UserModel user)
        {
            return post(new AddOrUpdateUserRequest(user))?.User;
        }

        #endregion Users
    }
}
