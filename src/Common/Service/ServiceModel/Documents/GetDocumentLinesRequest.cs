using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the lines of a document that match the filter.
    /// </summary>
    public class GetDocumentLinesRequest : IReturn<GetDocumentLinesResponse>
    {
        public GetDocumentLinesRequest(DocumentLinesFilter filter)
        {
            Filter = filter;
        }

        public DocumentLinesFilter Filter { get; set; }
    }
}
