using Common.Model;
using Common.Service.ServiceModel.Numerations.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Numerations.Request
{
    /// <summary>
    /// Stores the numeration: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateNumerationRequest : IReturn<AddOrUpdateNumerationResponse>
    {
        public AddOrUpdateNumerationRequest(NumerationsModel numerationsModel)
        {
            NumerationsModel = numerationsModel;
        }

        public NumerationsModel NumerationsModel { get; set; }
    }
}
