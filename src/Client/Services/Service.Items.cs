using System;
using Common.Enum;
using Common.Helper;
using Common.Model;
using Common.Service.ServiceModel.Items;

namespace Client.Services
{
    public partial class Service
    {
        #region Items

        /// <summary>
        /// The variants of the item with their stock. When the call fails the answer holds no
        /// variant, so the pickers show an empty list.
        /// </summary>
        public GetItemVariantStocksResponse GetItemVariantStocks(long itemId, bool withStock, long? warehouseId)
        {
            return post(new GetItemVariantStocksRequest(itemId, withStock, warehouseId))
                ?? new GetItemVariantStocksResponse { ItemVariants = Array.Empty<ItemVariantStockModel>() };
        }

        /// <summary>
        /// The item file for the device type. When the call fails the answer has Result false and
        /// the reason in Ex; a refusal of the server comes back as the server sent it.
        /// </summary>
        public GetItemForExportDeviceResponse GetItemForExportDevice(DeviceImportType deviceType)
        {
            try
            {
                GetItemForExportDeviceResponse response = _client.EncryptedClient.Post(new GetItemForExportDeviceRequest(deviceType));
                if (response == null || !response.Result)
                {
                    Logger.Error($"{nameof(GetItemForExportDeviceRequest)}: the server did not carry out the request.");
                }
                return response ?? new GetItemForExportDeviceResponse { Result = false, Ex = new InvalidOperationException("The server sent no answer.") };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 0, nameof(GetItemForExportDeviceRequest));
                return new GetItemForExportDeviceResponse { Result = false, Ex = ex };
            }
        }

        #endregion Items
    }
}
