using Common.Enum;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.Numerations.Request;
using Common.Service.ServiceModel.Numerations.Response;

namespace Client.Services
{
    public partial class Service
    {
        #region Numerations

        /// <summary>
        /// The server's answer with the default numeration of the kind (<paramref name="first"/>:
        /// the first of several codes asked for in a row); when the call fails, an answer with
        /// Result false.
        /// </summary>
        public GetDefaultNumerationDefaultResponse GetDefaultNumerationDefault(NumerationType numerationType, bool first = false)
        {
            return post(new GetDefaultNumerationDefaultRequest(numerationType) { First = first }) ?? new GetDefaultNumerationDefaultResponse();
        }

        /// <summary>
        /// The server's answer with the numerations (code prefixes) that match the filter; when
        /// the call fails, an answer with Result false and no numeration.
        /// </summary>
        public GetNumerationsResponse GetItemPrefix(NumerationsFilter filter)
        {
            return post(new GetNumerationsRequest(filter)) ?? new GetNumerationsResponse { NumerationsModels = new NumerationsModel[0] };
        }

        /// <summary>
        /// Takes the next number of the numeration; the answer holds the numeration with the
        /// number taken, or has Result false when the call fails.
        /// </summary>
        public TakeNumerationResponse TakeNewItemCode(NumerationsModel numeration)
        {
            return post(new TakeNumerationRequest(numeration)) ?? new TakeNumerationResponse();
        }

        /// <summary>
        /// The same as TakeNewItemCode; the callers pass a numeration with only its type (the
        /// default numeration of that type).
        /// </summary>
        public TakeNumerationResponse TakeItemPrefix(NumerationsModel numeration)
        {
            return TakeNewItemCode(numeration);
        }

        /// <summary>
        /// How many numerations match the filter; 0 when the call fails.
        /// </summary>
        public int GetItemPrefixCount(NumerationsFilter filter)
        {
            return post(new GetNumerationsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The server's answer; its Result is false when the numerations were not deleted.
        /// </summary>
        public DeleteNumerationsResponse DeleteItemPrefix(NumerationsModel[] numerationsModels)
        {
            return post(new DeleteNumerationsRequest(numerationsModels)) ?? new DeleteNumerationsResponse();
        }

        /// <summary>
        /// The server's answer with the numeration as stored, or null when the save failed.
        /// </summary>
        public AddOrUpdateNumerationResponse AddOrUpdateItemPrefix(NumerationsModel numerationsModel)
        {
            return post(new AddOrUpdateNumerationRequest(numerationsModel));
        }

        #endregion Numerations
    }
}
