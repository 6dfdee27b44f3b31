/*
 * Request to delete the suppliers in the array; through ServiceStack's IReturn it declares
 * DeleteSuppliersResponse as its typed reply.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Suppliers
{
    /// <summary>
    /// Deletes the suppliers given.
    /// </summary>
    public class DeleteSuppliersRequest : IReturn<DeleteSuppliersResponse>
    {
        public DeleteSuppliersRequest(SupplierModel[] suppliers)
        {
            Suppliers = suppliers;
        }

        public SupplierModel[] Suppliers { get; set; }
    }
}
