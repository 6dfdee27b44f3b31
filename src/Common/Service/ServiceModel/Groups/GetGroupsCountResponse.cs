/*
 * Carries how many groups match the filter, with paging left out.
 */
namespace Common.Service.ServiceModel.Groups
{
    public class GetGroupsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
