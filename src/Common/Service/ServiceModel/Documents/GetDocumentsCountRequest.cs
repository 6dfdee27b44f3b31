using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks how many documents match the filter (its page is not applied).
    /// </summary>
    public class GetDocumentsCountRequest : IReturn<GetDocumentsCountResponse>
    {
        public GetDocumentsCountRequest(GenericFilter filter)
        {
            Filter = filter;
        }

        public GenericFilter Filter { get; set; }
    }
}
