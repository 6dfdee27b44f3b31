/*
 * Sends the numerations to delete; the IReturn marker lets a typed ServiceStack client get back
 * DeleteNumerationsResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Numerations.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Numerations.Request
{
    /// <summary>
    /// Deletes the numerations given.
    /// </summary>
    public class DeleteNumerationsRequest : IReturn<DeleteNumerationsResponse>
    {
        public DeleteNumerationsRequest(NumerationsModel[] numerationsModels)
        {
            // The array is stored as given, with no check for null or empty.
            NumerationsModels = numerationsModels;
        }

        public NumerationsModel[] NumerationsModels { get; set; }
    }
}
