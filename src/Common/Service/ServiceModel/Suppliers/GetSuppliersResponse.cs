/*
 * Reply to GetSuppliersRequest, carrying the suppliers that match its filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Suppliers
{
    public class GetSuppliersResponse : ResponseBase
    {
        public SupplierModel[] Suppliers { get; set; }
    }
}
