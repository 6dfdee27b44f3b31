/*
 * Request for deleting departments; ServiceStack's IReturn ties it to DeleteDepartmentsResponse
 * for typed clients.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Departments
{
    /// <summary>
    /// Deletes the records given.
    /// </summary>
    public class DeleteDepartmentsRequest : IReturn<DeleteDepartmentsResponse>
    {
        public DeleteDepartmentsRequest(DepartmentModel[] departments)
        {
            Departments = departments;
        }

        /// <summary>
        /// Whole department models are sent here, not just their IDs.
        /// </summary>
        public DepartmentModel[] Departments { get; set; }
    }
}
