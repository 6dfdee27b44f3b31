using Common.Enum;

namespace Common.Model.Filter
{
    public class RatesFilter : GenericFilter
    {
        public RatesFilter(CycleType x, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }
    }
}
