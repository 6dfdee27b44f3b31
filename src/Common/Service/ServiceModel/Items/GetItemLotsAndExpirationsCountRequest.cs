using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks how many lots of items match the filter (its page is not applied).
    /// </summary>
    public class GetItemLotsAndExpirationsCountRequest : IReturn<GetItemLotsAndExpirationsCountResponse>
    {
        public GetItemLotsAndExpirationsCountRequest(ItemLotsAndExpirationsFilter filter)
        {
            Filter = filter;
        }

        public ItemLotsAndExpirationsFilter Filter { get; set; }
    }
}
