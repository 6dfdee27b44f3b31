using Common.Model;

namespace Common.Service.ServiceModel.Vats
{
    public class AddOrUpdateVatResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public VatModel Vat { get; set; }
    }
}
