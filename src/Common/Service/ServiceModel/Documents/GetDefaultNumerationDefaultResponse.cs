using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class GetDefaultNumerationDefaultResponse : ResponseBase
    {
        /// <summary>
        /// The default numeration with the next number taken; null when the kind has none.
        /// </summary>
        public NumerationsModel NumerationsModel { get; set; }
    }
}
