using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The warehouses that match the page's filter.
    /// </summary>
    public class WarehousesProvider : ServiceProvider<WarehouseModel, WarehouseFilter>
    {
        public WarehousesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetWarehousesCount, service.GetWarehouses)
        {
        }
    }
}
