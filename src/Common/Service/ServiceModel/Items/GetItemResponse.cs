using Common.Model;

namespace Common.Service.ServiceModel.Items
{
    public class GetItemResponse : ResponseBase
    {
        /// <summary>
        /// The item; null when none matches.
        /// </summary>
        public ItemModel ItemModel { get; set; }
    }
}
