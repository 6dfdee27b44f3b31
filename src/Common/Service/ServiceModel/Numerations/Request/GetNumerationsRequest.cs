using Common.Model.Filter;
using Common.Service.ServiceModel.Numerations.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Numerations.Request
{
    /// <summary>
    /// Asks for the numerations that match the filter.
    /// </summary>
    public class GetNumerationsRequest : IReturn<GetNumerationsResponse>
    {
        public GetNumerationsRequest(NumerationsFilter filter)
        {
            Filter = filter;
        }

        public NumerationsFilter Filter { get; set; }
    }
}
