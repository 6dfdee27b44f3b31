using Common.Model;
using Common.Service.ServiceModel.Numerations.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Numerations.Request
{
    /// <summary>
    /// Takes the next number of the numeration: the server moves the numeration on and sends it
    /// back holding the number taken.
    /// </summary>
    public class TakeNumerationRequest : IReturn<TakeNumerationResponse>
    {
        public TakeNumerationRequest(NumerationsModel numerationsModel)
        {
            NumerationsModel = numerationsModel;
        }

        public NumerationsModel NumerationsModel { get; set; }
    }
}
