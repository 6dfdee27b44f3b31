using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The payment types that match the page's filter.
    /// </summary>
    public class PaymentTypesProvider : ServiceProvider<PaymentTypesModel, PaymentTypeFilter>
    {
        public PaymentTypesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetPaymentTypesCount, service.GetPaymentTypes)
        {
        }
    }
}
