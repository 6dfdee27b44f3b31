using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the documents that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetDocumentsRequest : IReturn<GetDocumentsResponse>
    {
        public GetDocumentsRequest(DocumentsFilter filter)
        {
            Filter = filter;
        }

        public DocumentsFilter Filter { get; set; }
    }
}
