/*
 * Answer to a DeletePriceGroupsRequest, carrying only the inherited Result flag.
 */
namespace Common.Service.ServiceModel.PriceGroups
{
    public class DeletePriceGroupsResponse : ResponseBase
    {
    }
}
