/*
 * Answer to GetDepartmentsRequest: the matching departments, a single page when the filter is
 * paged.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Departments
{
    public class GetDepartmentsResponse : ResponseBase
    {
        public DepartmentModel[] Departments { get; set; }
    }
}
