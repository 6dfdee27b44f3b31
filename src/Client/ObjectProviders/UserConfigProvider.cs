using System.Collections.Generic;
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.Virtualization;

namespace Client.ObjectProviders
{
    /// <summary>
    /// Feeds a list page's grid with the users that match the page's filter, read through the
    /// filter delegate at every fetch.
    /// </summary>
    public class UserConfigProvider : IItemsProvider<UserModel>
    {
        private readonly Service _service;
        private readonly GetFilter _getFilter;

        public UserConfigProvider(Service service, GetFilter getFilter)
        {
            _service = service;
            _getFilter = getFilter;
        }

        /// <summary>
        /// 0 when the call fails.
        /// </summary>
        public int FetchCount()
        {
            return _service.GetUsersCount((UsersFilter)_getFilter());
        }

        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public IList<UserModel> FetchRange(int startIndex, int count)
        {
            UsersFilter filter = (UsersFilter)_getFilter();
            filter.Skip = startIndex;
            filter.Take = count;
            return _service.GetUsers(filter);
        }
    }
}
