using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The payments that match the page's filter.
    /// </summary>
    public class PaymentsProvider : ServiceProvider<PaymentsModel, PaymentsFilter>
    {
        public PaymentsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetPaymentsCount, service.GetPayments)
        {
        }
    }
}
