/*
 * Answer to GetDocumentsRequest: the matching documents, a single page when the filter is paged.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class GetDocumentsResponse : DocumentResponseBase
    {
        public DocumentsModel[] DocumentsModels { get; set; }
    }
}
