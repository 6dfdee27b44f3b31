using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Suppliers
{
    /// <summary>
    /// Stores the supplier: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateSupplierRequest : IReturn<AddOrUpdateSupplierResponse>
    {
        public AddOrUpdateSupplierRequest(SupplierModel supplier)
        {
            Supplier = supplier;
        }

        public SupplierModel Supplier { get; set; }
    }
}
