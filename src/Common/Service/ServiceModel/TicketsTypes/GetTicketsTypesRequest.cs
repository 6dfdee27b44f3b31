using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.TicketsTypes
{
    /// <summary>
    /// Asks for the ticket types that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetTicketsTypesRequest : IReturn<GetTicketsTypesResponse>
    {
        public GetTicketsTypesRequest(TicketsTypeFilter filter)
        {
            Filter = filter;
        }

        public TicketsTypeFilter Filter { get; set; }
    }
}
