namespace Common.Service.ServiceModel.Orders
{
    public class GetOrderCodeResponse : ResponseBase
    {
        /// <summary>
        /// The code taken.
        /// </summary>
        public string OrderCode { get; set; }
    }
}
