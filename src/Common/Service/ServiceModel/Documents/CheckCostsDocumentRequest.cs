using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the additional costs of the stored document: the estimated ones and the actual
    /// ones, as amounts and as percentages of the document.
    /// </summary>
    public class CheckCostsDocumentRequest : IReturn<CheckCostsDocumentResponse>
    {
        public CheckCostsDocumentRequest(long documentId)
        {
            DocumentId = documentId;
        }

        public long DocumentId { get; set; }
    }
}
