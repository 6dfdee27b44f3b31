/*
 * Answer to GetDocumentLinesRequest: the document lines that match the filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class GetDocumentLinesResponse : DocumentResponseBase
    {
        public DocumentLinesModel[] DocumentLinesModels { get; set; }
    }
}
