using System;
using System.Collections.Generic;
using System.Threading;
using Common.Model.Filter;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.Virtualization;

namespace Client.ObjectProviders
{
    /// <summary>
    /// Feeds a list page's grid through the Service: the filter is read through the page's
    /// delegate at every fetch, on the thread that built the provider (the page's), and a page
    /// of rows is asked for by setting its Skip and Take.
    /// The count is 0 and the page null when the call fails.
    /// </summary>
    public abstract class ServiceProvider<TModel, TFilter> : IItemsProvider<TModel> where TFilter : GenericFilter
    {
        private readonly GetFilter _getFilter;
        private readonly Func<TFilter, int> _count;
        private readonly Func<TFilter, TModel[]> _get;
        private readonly SynchronizationContext _pageContext = SynchronizationContext.Current;

        protected ServiceProvider(GetFilter getFilter, Func<TFilter, int> count, Func<TFilter, TModel[]> get)
        {
            _getFilter = getFilter;
            _count = count;
            _get = get;
        }

        /// <summary>
        /// The filter the last fetch was made with.
        /// </summary>
        public GenericFilter Filter { get; private set; }

        public int FetchCount()
        {
            return _count(readFilter());
        }

        public IList<TModel> FetchRange(int startIndex, int count)
        {
            TFilter filter = readFilter();
            filter.Skip = startIndex;
            filter.Take = count;
            return _get(filter);
        }

        private TFilter readFilter()
        {
            TFilter filter = null;
            (_pageContext ?? new SynchronizationContext()).Send(_ => filter = (TFilter)_getFilter(), null);
            Filter = filter;
            return filter;
        }
    }
}
