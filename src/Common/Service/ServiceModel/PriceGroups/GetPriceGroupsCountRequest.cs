using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.PriceGroups
{
    /// <summary>
    /// Asks how many records match the filter (its page is not applied).
    /// </summary>
    public class GetPriceGroupsCountRequest : IReturn<GetPriceGroupsCountResponse>
    {
        public GetPriceGroupsCountRequest(PriceGroupsFilter filter)
        {
            Filter = filter;
        }

        public PriceGroupsFilter Filter { get; set; }
    }
}
