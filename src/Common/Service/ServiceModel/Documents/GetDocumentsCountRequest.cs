using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks how many documents match the filter (its page is not applied).
    /// </summary>
    public class GetDocumentsCountRequest : IReturn<GetDocumentsCountResponse>
    {
        public GetDocumentsCountRequest(DocumentsFilter filter)
        {
            Filter = filter;
        }

        public DocumentsFilter Filter { get; set; }
    }
}
