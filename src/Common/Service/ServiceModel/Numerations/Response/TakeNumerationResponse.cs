using Common.Model;

namespace Common.Service.ServiceModel.Numerations.Response
{
    public class TakeNumerationResponse : ResponseBase
    {
        /// <summary>
        /// The numeration holding the number taken.
        /// </summary>
        public NumerationsModel NumerationsModel { get; set; }
    }
}
