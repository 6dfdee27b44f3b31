using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The accounting ledger entries that match the page's filter.
    /// </summary>
    public class AccountingLeadgerEntryProvider : ServiceProvider<AccountingLeadgerEntryModel, AccountingLeadgerEntryFilter>
    {
        public AccountingLeadgerEntryProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetAccountingLeadgerEntriesCount, service.GetAccountingLeadgerEntries)
        {
        }
    }
}
