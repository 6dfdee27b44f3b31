using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Vats
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateVatRequest : IReturn<AddOrUpdateVatResponse>
    {
        public AddOrUpdateVatRequest(VatModel vat)
        {
            Vat = vat;
        }

        public VatModel Vat { get; set; }
    }
}
