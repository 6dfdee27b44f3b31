using System;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// The items' stock in a warehouse at a date; AvailableQty keeps the quantities above 0,
    /// IsAvailableQty those other than 0.
    /// </summary>
    public class GetItemsStockRequest : IReturn<GetItemsStockResponse>
    {
        public GetItemsStockRequest(DateTime date, int warehouseID, bool availableQty, bool isAvailableQty)
        {
            Date = date;
            WarehouseID = warehouseID;
            AvailableQty = availableQty;
            IsAvailableQty = isAvailableQty;
        }

        public DateTime Date { get; set; }

        public int WarehouseID { get; set; }

        public bool AvailableQty { get; set; }

        public bool IsAvailableQty { get; set; }
    }
}
