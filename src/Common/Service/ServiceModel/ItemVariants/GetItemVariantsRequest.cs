using Common.Model;
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemVariants
{
    /// <summary>
    /// Asks for the variants that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetItemVariantsRequest : IReturn<GetItemVariantsResponse>
    {
        public GetItemVariantsRequest(ItemVariantFilter filter)
        {
            Filter = filter;
        }

        public ItemVariantFilter Filter { get; set; }
    }
}
