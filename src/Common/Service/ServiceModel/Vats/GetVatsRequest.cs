using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Vats
{
    /// <summary>
    /// Asks for the VAT rates that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetVatsRequest : IReturn<GetVatsResponse>
    {
        public GetVatsRequest(VatFilter filter)
        {
            Filter = filter;
        }

        public VatFilter Filter { get; set; }
    }
}
