namespace Common.Model.Filter
{
    public class RestaurantOrderPaymentsFilter : GenericFilter
    {
        public RestaurantOrderPaymentsFilter(long orderId)
        {
            OrderId = orderId;
        }

        /// <summary>
        /// The restaurant order (document) whose collected shares are asked for.
        /// </summary>
        public long OrderId { get; set; }

        /// <summary>
        /// Every payment of the order, not one page of them.
        /// </summary>
        public bool All { get; set; }
    }
}
