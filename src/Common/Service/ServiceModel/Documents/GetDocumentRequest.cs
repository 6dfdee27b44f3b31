using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for one document, with its lines when withLines is set.
    /// </summary>
    public class GetDocumentRequest : IReturn<GetDocumentResponse>
    {
        public GetDocumentRequest(long id, bool withLines)
        {
            Id = id;
            WithLines = withLines;
        }

        public long Id { get; set; }

        public bool WithLines { get; set; }
    }
}
