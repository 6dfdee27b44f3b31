using ServiceStack;

namespace Common.Service.ServiceModel.ItemReferences
{
    /// <summary>
    /// Asks for the item of the supplier reference with the given ID, with that reference.
    /// </summary>
    public class GetItemRefRequest : IReturn<GetItemRefResponse>
    {
        public GetItemRefRequest(long referenceId)
        {
            ReferenceId = referenceId;
        }

        public long ReferenceId { get; set; }
    }
}
