using Common.Service.ServiceModel.PriceTable;

namespace Client.Services
{
    public partial class Service
    {
        #region PriceTable

        /// <summary>
        /// The server's answer; when the call fails, an answer with Result false.
        /// </summary>
        public AddOrUpdatePriceTableResponse AddOrUpdatePriceTable(long itemId, double price, string user)
        {
            return post(new AddOrUpdatePriceTableRequest(itemId, price, user)) ?? new AddOrUpdatePriceTableResponse();
        }

        #endregion PriceTable
    }
}
