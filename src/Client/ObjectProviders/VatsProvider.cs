using System.Collections.Generic;
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.Virtualization;

namespace Client.ObjectProviders
{
    /// <summary>
    /// Feeds a list page's grid with the VAT rates that match the page's filter, read through the
    /// filter delegate at every fetch.
    /// </summary>
    public class VatsProvider : IItemsProvider<VatModel>
    {
        private readonly Service _service;
        private readonly GetFilter _getFilter;

        public VatsProvider(Service service, GetFilter getFilter)
        {
            _service = service;
            _getFilter = getFilter;
        }

        /// <summary>
        /// 0 when the call fails.
        /// </summary>
        public int FetchCount()
        {
            return _service.GetVatsCount((VatFilter)_getFilter());
        }

        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public IList<VatModel> FetchRange(int startIndex, int count)
        {
            VatFilter filter = (VatFilter)_getFilter();
            filter.Skip = startIndex;
            filter.Take = count;
            return _service.GetVats(filter);
        }
    }
}
