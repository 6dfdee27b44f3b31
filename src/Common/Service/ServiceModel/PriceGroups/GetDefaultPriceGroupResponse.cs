namespace Common.Service.ServiceModel.PriceGroups
{
    public class GetDefaultPriceGroupResponse : ResponseBase
    {
        /// <summary>
        /// The default price group's ID; null when there is none.
        /// </summary>
        public long? PriceGroupID { get; set; }
    }
}
