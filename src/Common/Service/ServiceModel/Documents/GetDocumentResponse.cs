/*
 * Answer to GetDocumentRequest: one document, which carries its lines only when they were asked
 * for.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class GetDocumentResponse : DocumentResponseBase
    {
        public DocumentsModel DocumentModel { get; set; }
    }
}
