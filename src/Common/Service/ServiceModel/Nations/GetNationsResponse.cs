/*
 * Carries the nations that matched the filter sent with GetNationsRequest.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Nations
{
    public class GetNationsResponse : ResponseBase
    {
        public NationModel[] Nations { get; set; }
    }
}
