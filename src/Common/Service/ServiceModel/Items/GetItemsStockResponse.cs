/*
 * Reply to GetItemsStockRequest, holding the items' stock in the warehouse at the date.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Items
{
    public class GetItemsStockResponse : ResponseBase
    {
        public ItemsStockModel[] ItemsStockModels { get; set; }
    }
}
