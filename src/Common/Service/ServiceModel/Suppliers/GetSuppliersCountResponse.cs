/*
 * Reply to GetSuppliersCountRequest; Count holds the number of matching suppliers.
 */
namespace Common.Service.ServiceModel.Suppliers
{
    public class GetSuppliersCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
