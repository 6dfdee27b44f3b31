/*
 * Carries the numerations that matched the filter sent with GetNumerationsRequest.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Numerations.Response
{
    public class GetNumerationsResponse : ResponseBase
    {
        public NumerationsModel[] NumerationsModels { get; set; }
    }
}
