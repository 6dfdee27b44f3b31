using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.TicketsTypes
{
    /// <summary>
    /// Asks how many ticket types match the filter (its page is not applied).
    /// </summary>
    public class GetTicketsTypesCountRequest : IReturn<GetTicketsTypesCountResponse>
    {
        public GetTicketsTypesCountRequest(TicketsTypeFilter filter)
        {
            Filter = filter;
        }

        public TicketsTypeFilter Filter { get; set; }
    }
}
