using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The departments that match the page's filter.
    /// </summary>
    public class DepartmentsProvider : ServiceProvider<DepartmentModel, DepartmentFilter>
    {
        public DepartmentsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetDepartmentsCount, service.GetDepartments)
        {
        }
    }
}
