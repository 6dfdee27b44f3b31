using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the documents that match the filter, one page of them when the filter carries one.
    /// The filter goes with its own type: a DocumentsFilter or one of the generic forms the lists build.
    /// </summary>
    public class GetDocumentsRequest : IReturn<GetDocumentsResponse>
    {
        public GetDocumentsRequest(GenericFilter filter)
        {
            Filter = filter;
        }

        public GenericFilter Filter { get; set; }
    }
}
