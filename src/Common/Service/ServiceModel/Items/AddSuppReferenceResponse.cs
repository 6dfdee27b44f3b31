using Common.Model;

namespace Common.Service.ServiceModel.Items
{
    public class AddSuppReferenceResponse : ResponseBase
    {
        /// <summary>
        /// The reference as stored, with its ID.
        /// </summary>
        public SupplierReferenceModel SupplierReferenceModel { get; set; }
    }
}
