using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Confirms the document: its lines move the stock and it can no longer be changed.
    /// </summary>
    public class ConfirmDocRequest : IReturn<ConfirmDocResponse>
    {
        public ConfirmDocRequest(DocumentsModel document)
        {
            Document = document;
        }

        public DocumentsModel Document { get; set; }
    }
}
