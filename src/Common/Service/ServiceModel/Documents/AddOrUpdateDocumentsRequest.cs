using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Stores the document with its lines: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateDocumentsRequest : IReturn<AddOrUpdateDocumentsResponse>
    {
        public AddOrUpdateDocumentsRequest(DocumentsModel document)
        {
            Document = document;
        }

        public DocumentsModel Document { get; set; }
    }
}
