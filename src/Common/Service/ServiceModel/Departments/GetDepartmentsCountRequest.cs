using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Departments
{
    /// <summary>
    /// Asks how many records match the filter (its page is not applied).
    /// </summary>
    public class GetDepartmentsCountRequest : IReturn<GetDepartmentsCountResponse>
    {
        public GetDepartmentsCountRequest(DepartmentFilter filter)
        {
            Filter = filter;
        }

        public DepartmentFilter Filter { get; set; }
    }
}
