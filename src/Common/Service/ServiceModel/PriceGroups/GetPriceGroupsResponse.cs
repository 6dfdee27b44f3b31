/*
 * Answer to a GetPriceGroupsRequest; PriceGroups defaults to null until the server fills it.
 */
using Common.Model;

namespace Common.Service.ServiceModel.PriceGroups
{
    public class GetPriceGroupsResponse : ResponseBase
    {
        public PriceGroupsModel[] PriceGroups { get; set; }
    }
}
