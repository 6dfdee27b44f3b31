using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The users that match the page's filter.
    /// </summary>
    public class UserConfigProvider : ServiceProvider<UserModel, UsersFilter>
    {
        public UserConfigProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetUsersCount, service.GetUsers)
        {
        }
    }
}
