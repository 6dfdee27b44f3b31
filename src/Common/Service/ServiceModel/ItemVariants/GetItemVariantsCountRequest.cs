using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemVariants
{
    /// <summary>
    /// Asks how many variants match the filter (its page is not applied).
    /// </summary>
    public class GetItemVariantsCountRequest : IReturn<GetItemVariantsCountResponse>
    {
        public GetItemVariantsCountRequest(ItemVariantFilter filter)
        {
            Filter = filter;
        }

        public ItemVariantFilter Filter { get; set; }
    }
}
