/*
 * Answer to AddOrUpdateDepartmentRequest, which carries a department model back to the caller.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Departments
{
    public class AddOrUpdateDepartmentResponse : ResponseBase
    {
        public DepartmentModel DepartmentModel { get; set; }
    }
}
