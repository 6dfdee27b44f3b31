using Common.Model;

namespace Common.Service.ServiceModel.Items
{
    public class GetItemVariantStocksResponse : ResponseBase
    {
        /// <summary>
        /// One row per variant and warehouse.
        /// </summary>
        public ItemVariantStockModel[] ItemVariants { get; set; }
    }
}
