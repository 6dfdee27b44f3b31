/*
 * Answer to GetDocumentMainDocumentOfRequest: the document the given one was merged into.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class GetDocumentMainDocumentOfResponse : DocumentResponseBase
    {
        public DocumentsModel DocumentModel { get; set; }
    }
}
