using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Nations
{
    /// <summary>
    /// Asks for the nations that match the filter.
    /// </summary>
    public class GetNationsRequest : IReturn<GetNationsResponse>
    {
        public GetNationsRequest(NationsFilter filter)
        {
            Filter = filter;
        }

        public NationsFilter Filter { get; set; }
    }
}
