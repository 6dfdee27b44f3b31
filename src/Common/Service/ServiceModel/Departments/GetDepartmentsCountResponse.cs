/*
 * Answer to GetDepartmentsCountRequest; Count is the number of departments matching the filter.
 */
namespace Common.Service.ServiceModel.Departments
{
    public class GetDepartmentsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
