using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The payment ledger entries that match the page's filter.
    /// </summary>
    public class PaymentsLeadgerEntryProvider : ServiceProvider<PaymentsLeadgerEntryModel, PaymentsLeadgerEntryFilter>
    {
        public PaymentsLeadgerEntryProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetPaymentsLeadgerEntriesCount, service.GetPaymentsLeadgerEntries)
        {
        }
    }
}
