/*
 * Carries the numeration back from an add or update request.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Numerations.Response
{
    public class AddOrUpdateNumerationResponse : ResponseBase
    {
        public NumerationsModel NumerationsModel { get; set; }
    }
}
