using Common.Enum;

namespace Common.Model.Filter
{
    public class PaymentsFilter : GenericFilter
    {
        public PaymentsFilter(CycleType x, bool a = false, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }
    }
}
