using Common.Enum;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.Numerations.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Numerations.Request
{
    /// <summary>
    /// Asks for the default numeration of a kind of record (items, documents, ingredients...).
    /// </summary>
    public class GetDefaultNumerationDefaultRequest : IReturn<GetDefaultNumerationDefaultResponse>
    {
        public GetDefaultNumerationDefaultRequest(NumerationType numerationType)
        {
            NumerationType = numerationType;
        }

        public NumerationType NumerationType { get; set; }

        /// <summary>
        /// Set on the first of several codes asked for in a row (the orders the assistant
        /// proposes).
        /// </summary>
        public bool First { get; set; }
    }
}
