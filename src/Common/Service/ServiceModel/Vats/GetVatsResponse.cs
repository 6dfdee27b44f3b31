/*
 * Reply to GetVatsRequest, carrying the VAT rates that match its filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Vats
{
    public class GetVatsResponse : ResponseBase
    {
        public VatModel[] Vats { get; set; }
    }
}
