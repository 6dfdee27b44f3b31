using Common.Model;

namespace Common.Service.ServiceModel.Suppliers
{
    public class AddOrUpdateSupplierResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public SupplierModel Supplier { get; set; }
    }
}
