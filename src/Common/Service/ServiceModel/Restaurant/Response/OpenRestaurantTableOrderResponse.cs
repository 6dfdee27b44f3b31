using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class OpenRestaurantTableOrderResponse : ResponseBase
    {
        /// <summary>
        /// The table's open order.
        /// </summary>
        public DocumentsModel Order { get; set; }
    }
}
