using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Stores a supplier reference read from the supplier reference import file.
    /// </summary>
    public class ImportSuppRefRequest : IReturn<ImportSuppRefResponse>
    {
        public ImportSuppRefRequest(SupplierReferenceModel supplierReference)
        {
            SupplierReference = supplierReference;
        }

        public SupplierReferenceModel SupplierReference { get; set; }
    }
}
