namespace Common.Model.Filter
{
    public class AccountingLeadgerEntryFilter : GenericFilter
    {
        public AccountingLeadgerEntryFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }
    }
}
