/*
 * Carries how many numerations matched the filter, its page not applied.
 */
namespace Common.Service.ServiceModel.Numerations.Response
{
    public class GetNumerationsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
