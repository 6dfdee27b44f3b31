using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the document that the given one was merged into (the invoice of a packing slip), with its lines when withLines is set.
    /// </summary>
    public class GetDocumentMainDocumentOfRequest : IReturn<GetDocumentMainDocumentOfResponse>
    {
        public GetDocumentMainDocumentOfRequest(long id, bool withLines)
        {
            Id = id;
            WithLines = withLines;
        }

        public long Id { get; set; }

        public bool WithLines { get; set; }
    }
}
