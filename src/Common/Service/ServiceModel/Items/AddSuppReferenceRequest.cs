using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Stores a supplier's reference (his code) of an item.
    /// </summary>
    public class AddSuppReferenceRequest : IReturn<AddSuppReferenceResponse>
    {
        public AddSuppReferenceRequest(SupplierReferenceModel supplierReference)
        {
            SupplierReference = supplierReference;
        }

        public SupplierReferenceModel SupplierReference { get; set; }
    }
}
