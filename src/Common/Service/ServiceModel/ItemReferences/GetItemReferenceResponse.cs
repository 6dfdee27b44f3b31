using Common.Model;

namespace Common.Service.ServiceModel.ItemReferences
{
    public class GetItemReferenceResponse : ResponseBase
    {
        /// <summary>
        /// The item, or null when the supplier has no such reference.
        /// </summary>
        public ItemReferenceModel ItemRefModel { get; set; }
    }
}
