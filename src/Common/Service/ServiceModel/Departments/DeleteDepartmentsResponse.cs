/*
 * Empty answer to a department delete, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Departments
{
    public class DeleteDepartmentsResponse : ResponseBase
    {
    }
}
