using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Departments
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateDepartmentRequest : IReturn<AddOrUpdateDepartmentResponse>
    {
        public AddOrUpdateDepartmentRequest(DepartmentModel departmentModel)
        {
            DepartmentModel = departmentModel;
        }

        public DepartmentModel DepartmentModel { get; set; }
    }
}
