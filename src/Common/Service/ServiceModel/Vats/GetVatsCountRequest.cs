using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Vats
{
    /// <summary>
    /// Asks how many VAT rates match the filter (its page is not applied).
    /// </summary>
    public class GetVatsCountRequest : IReturn<GetVatsCountResponse>
    {
        public GetVatsCountRequest(VatFilter filter)
        {
            Filter = filter;
        }

        public VatFilter Filter { get; set; }
    }
}
