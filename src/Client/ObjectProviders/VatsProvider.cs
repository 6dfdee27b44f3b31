using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The VAT rates that match the page's filter.
    /// </summary>
    public class VatsProvider : ServiceProvider<VatModel, VatFilter>
    {
        public VatsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetVatsCount, service.GetVats)
        {
        }
    }
}
