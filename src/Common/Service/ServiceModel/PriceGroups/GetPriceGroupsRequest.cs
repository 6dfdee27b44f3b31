using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.PriceGroups
{
    /// <summary>
    /// Asks for the records that match the filter (one page of them when the filter carries one).
    /// </summary>
    public class GetPriceGroupsRequest : IReturn<GetPriceGroupsResponse>
    {
        public GetPriceGroupsRequest(PriceGroupsFilter filter)
        {
            Filter = filter;
        }

        public PriceGroupsFilter Filter { get; set; }
    }
}
