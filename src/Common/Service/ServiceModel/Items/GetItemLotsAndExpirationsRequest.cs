using Common.Model;
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the lots of items that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetItemLotsAndExpirationsRequest : IReturn<GetItemLotsAndExpirationsResponse>
    {
        public GetItemLotsAndExpirationsRequest(ItemLotsAndExpirationsFilter filter)
        {
            Filter = filter;
        }

        public ItemLotsAndExpirationsFilter Filter { get; set; }
    }
}
