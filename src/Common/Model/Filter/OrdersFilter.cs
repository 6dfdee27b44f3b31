namespace Common.Model.Filter
{
    public class OrdersFilter : GenericFilter
    {
        public OrdersFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }
    }
}
