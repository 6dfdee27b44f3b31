using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The payment methods that match the page's filter.
    /// </summary>
    public class PaymentMethodsProvider : ServiceProvider<PaymentMethodsModel, PaymentMethodsFilter>
    {
        public PaymentMethodsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetPaymentMethodsCount, service.GetPaymentMethods)
        {
        }
    }
}
