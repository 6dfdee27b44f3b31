using Common.Model.Filter;
using Common.Service.ServiceModel.Numerations.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Numerations.Request
{
    /// <summary>
    /// Asks how many numerations match the filter (its page is not applied).
    /// </summary>
    public class GetNumerationsCountRequest : IReturn<GetNumerationsCountResponse>
    {
        public GetNumerationsCountRequest(NumerationsFilter filter)
        {
            Filter = filter;
        }

        public NumerationsFilter Filter { get; set; }
    }
}
