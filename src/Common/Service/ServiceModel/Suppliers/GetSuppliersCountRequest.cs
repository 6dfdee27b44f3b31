using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Suppliers
{
    /// <summary>
    /// Asks how many suppliers match the filter (its page is not applied).
    /// </summary>
    public class GetSuppliersCountRequest : IReturn<GetSuppliersCountResponse>
    {
        public GetSuppliersCountRequest(SuppliersFilter filter)
        {
            Filter = filter;
        }

        public SuppliersFilter Filter { get; set; }
    }
}
