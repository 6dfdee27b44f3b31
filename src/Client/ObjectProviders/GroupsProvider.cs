using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The groups that match the page's filter.
    /// </summary>
    public class GroupsProvider : ServiceProvider<GroupsModel, GroupsFilter>
    {
        public GroupsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetGroupsCount, service.GetGroups)
        {
        }
    }
}
