/*
 * Feeds a grid with item variants, counted and fetched a page at a time through the Service.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The variants that match the page's filter.
    /// </summary>
    public class ItemVariantProvider : ServiceProvider<ItemVariantModel, ItemVariantFilter>
    {
        /// <summary>
        /// Rows come from the response's ItemVariantModels, or null if there is no response.
        /// </summary>
        public ItemVariantProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetItemVariantsCount, f => service.GetItemVariants(f)?.ItemVariantModels)
        {
        }
    }
}
