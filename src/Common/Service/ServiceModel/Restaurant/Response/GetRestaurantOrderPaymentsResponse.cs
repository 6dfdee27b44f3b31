/*
 * Returns the payments found for a restaurant order, one RestaurantOrderPaymentModel each, in an
 * array.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantOrderPaymentsResponse : ResponseBase
    {
        public RestaurantOrderPaymentModel[] RestaurantOrderPayments { get; set; }
    }
}
