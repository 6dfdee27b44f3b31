using ServiceStack;

namespace Common.Service.ServiceModel.ItemReferences
{
    /// <summary>
    /// Asks for the item that the supplier sells under the given reference, with that reference.
    /// </summary>
    public class GetItemReferenceRequest : IReturn<GetItemReferenceResponse>
    {
        public GetItemReferenceRequest(long? supplierId, string reference)
        {
            SupplierId = supplierId;
            Reference = reference;
        }

        public long? SupplierId { get; set; }

        public string Reference { get; set; }
    }
}
