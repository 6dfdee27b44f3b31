/*
 * Carries how many orders matched the filter, its page not applied.
 */
namespace Common.Service.ServiceModel.Orders
{
    public class GetOrdersCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
