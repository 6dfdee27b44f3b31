using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Stores a price read from the price import file.
    /// </summary>
    public class ImportItemPriceRequest : IReturn<ImportItemPriceResponse>
    {
        public ImportItemPriceRequest(PriceImportModel price)
        {
            Price = price;
        }

        public PriceImportModel Price { get; set; }
    }
}
