/*
 * Answer to GetDocumentsCountRequest: the number of documents matching the filter, with no page
 * applied.
 */
namespace Common.Service.ServiceModel.Documents
{
    public class GetDocumentsCountResponse : DocumentResponseBase
    {
        public int Count { get; set; }
    }
}
