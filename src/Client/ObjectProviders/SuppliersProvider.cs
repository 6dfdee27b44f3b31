using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The suppliers that match the page's filter.
    /// </summary>
    public class SuppliersProvider : ServiceProvider<SupplierModel, SuppliersFilter>
    {
        public SuppliersProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetSuppliersCount, service.GetSuppliers)
        {
        }
    }
}
