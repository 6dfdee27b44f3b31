namespace Common.Service.ServiceModel.ItemLists
{
    public class GenerateListFromFilterResponse : ResponseBase
    {
        /// <summary>
        /// The ID of the list made.
        /// </summary>
        public long? ListID { get; set; }
    }
}
