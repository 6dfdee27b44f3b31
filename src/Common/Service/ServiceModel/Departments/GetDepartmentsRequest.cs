using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Departments
{
    /// <summary>
    /// Asks for the records that match the filter (one page of them when the filter carries one).
    /// </summary>
    public class GetDepartmentsRequest : IReturn<GetDepartmentsResponse>
    {
        public GetDepartmentsRequest(DepartmentFilter filter)
        {
            Filter = filter;
        }

        public DepartmentFilter Filter { get; set; }
    }
}
