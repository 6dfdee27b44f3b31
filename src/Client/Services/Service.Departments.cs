using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Departments;

namespace Client.Services
{
    public partial class Service
    {
        #region Departments

        /// <summary>
        /// The records that match the filter, or null when the call fails.
        /// </summary>
        public DepartmentModel[] GetDepartments(DepartmentFilter filter)
        {
            return post(new GetDepartmentsRequest(filter))?.Departments;
        }

        /// <summary>
        /// How many records match the filter; 0 when the call fails.
        /// </summary>
        public int GetDepartmentsCount(DepartmentFilter filter)
        {
            return post(new GetDepartmentsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteDepartments(DepartmentModel[] departments)
        {
            return post(new DeleteDepartmentsRequest(departments)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public DepartmentModel AddOrUpdateDepartment(DepartmentModel model)
        {
            return post(new AddOrUpdateDepartmentRequest(model))?.DepartmentModel;
        }

        #endregion Departments
    }
}
