using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Suppliers
{
    /// <summary>
    /// Asks for the suppliers that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetSuppliersRequest : IReturn<GetSuppliersResponse>
    {
        public GetSuppliersRequest(SuppliersFilter filter)
        {
            Filter = filter;
        }

        public SuppliersFilter Filter { get; set; }
    }
}
