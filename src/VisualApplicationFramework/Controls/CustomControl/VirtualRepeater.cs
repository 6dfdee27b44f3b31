using Common.Helper;
using Common.Model;
using Common.Model.Filter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using VisualApplicationFramework.Controls.Virtualization;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A grid whose rows come from an IItemsProvider page by page: Refresh asks the provider for
    /// the count and the first page, and the next page is fetched when the user scrolls to the
    /// last row loaded. Fetches run off the UI thread; only their results are applied on it.
    /// Rows are ticked through the "Selected" check box column that the page adds.
    /// </summary>
    public class VirtualRepeater<T> : UserControl, IDisposable where T : Models
    {
        #region Delegates

        /// <summary>
        /// Adds the columns to the repeater's grid.
        /// </summary>
        public delegate void InitColumnsBinding(DataGridCustom gridView);

        /// <summary>
        /// Run once when the repeater is first shown, to load it the way the page's Search does.
        /// </summary>
        public delegate void StartingMethods();

        public delegate void OnMouseDoubleClickEvent(object sender, MouseButtonEventArgs e);

        public delegate void OnSelectionChangedEvent(object sender, SelectionChangedEventArgs e);

        #endregion Delegates

        #region Events

        /// <summary>
        /// A double click on the grid; sender is the grid.
        /// </summary>
        public event OnMouseDoubleClickEvent OnMouseDoubleClick;

        /// <summary>
        /// The grid's current row changed; sender is the grid.
        /// </summary>
        public event OnSelectionChangedEvent OnSelectionChanged;

        #endregion Events

        #region Members

        private IItemsProvider<T> _provider;
        private readonly int _pageSize;
        private readonly bool _multiSelect;
        private StartingMethods _methodOpen;
        private readonly DataGridCustom _grid;
        private ObservableCollection<T> _items = new ObservableCollection<T>();
        private ScrollViewer _scrollViewer;

        /// <summary>
        /// Rows that match the filter of the last Refresh, loaded or not.
        /// </summary>
        private int _totalCount;

        /// <summary>
        /// Raised by Refresh, Clear and Dispose: a fetch started before carries an older value and
        /// its result is dropped. Read and written on the UI thread only, like the other fields.
        /// </summary>
        private int _generation;

        private bool _loading;
        private bool _disposed;

        #endregion Members

        #region Constructors

        /// <param name="provider">Source of the count and the pages.</param>
        /// <param name="methodInit">Adds the grid's columns.</param>
        /// <param name="pageSize">Rows fetched at a time (100 when not given).</param>
        /// <param name="multiSelect">True: the selection is the rows ticked in the "Selected"
        /// column (when not given, as on the list pages); false: it is the grid's current row.</param>
        /// <param name="methodOpen">Run once when the repeater is first shown; may be null.</param>
        public VirtualRepeater(IItemsProvider<T> provider, InitColumnsBinding methodInit, int pageSize = 100, bool multiSelect = true, StartingMethods methodOpen = null)
        {
            _provider = provider;
            _pageSize = pageSize;
            _multiSelect = multiSelect;
            _methodOpen = methodOpen;

            _grid = new DataGridCustom { CanUserAddRows = false };
            _grid.ItemsSource = _items;
            methodInit?.Invoke(_grid);
            _grid.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(gridScrollChanged));
            _grid.MouseDoubleClick += (sender, e) => OnMouseDoubleClick?.Invoke(_grid, e);
            _grid.SelectionChanged += (sender, e) => OnSelectionChanged?.Invoke(_grid, e);

            Content = _grid;
            Loaded += repeaterLoaded;
        }

        #endregion Constructors

        #region Public

        /// <summary>
        /// The grid's current row: the one the user clicked last, also through a button column.
        /// </summary>
        public T CurrentItem
        {
            get { return _grid.SelectedItem as T; }
        }

        /// <summary>
        /// Loads the rows again from the first page, with the filter the provider reads now.
        /// May be called from any thread; the grid changes when the first page has arrived.
        /// </summary>
        public void Refresh()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(Refresh));
                return;
            }

            if (_disposed)
                return;

            int generation = ++_generation;
            _loading = true;

            IItemsProvider<T> provider = _provider;
            int pageSize = _pageSize;
            Task.Run(() =>
            {
                int count = provider.FetchCount();
                IList<T> rows = count > 0 ? provider.FetchRange(0, Math.Min(pageSize, count)) : new List<T>();
                return (Count: count, Rows: rows);
            }).ContinueWith(t =>
            {
                if (generation != _generation)
                    return;

                _loading = false;
                if (t.IsFaulted)
                {
                    Logger.Error(t.Exception.GetBaseException());
                    return;
                }

                _totalCount = t.Result.Count;
                _items = new ObservableCollection<T>(t.Result.Rows ?? new List<T>());
                _grid.ItemsSource = _items;
                loadMoreAfterLayout();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Empties the grid; a pending fetch is dropped.
        /// </summary>
        public void Clear()
        {
            _generation++;
            _loading = false;
            _totalCount = 0;
            _items.Clear();
        }

        /// <summary>
        /// Puts model in the place of the loaded row with the same ID and makes it the current
        /// row; nothing changes if no loaded row has that ID.
        /// </summary>
        public void UpdateGrid(T model)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].ID == model.ID)
                {
                    _items[i] = model;
                    _grid.SelectedItem = model;
                    return;
                }
            }
        }

        /// <summary>
        /// The selected rows among those loaded: the ticked ones, or, when the repeater was built
        /// without multiSelect, the current row (an empty list if there is none).
        /// </summary>
        /// <param name="onlyTicked">True returns the ticked rows whatever the selection mode.</param>
        public List<T> GetSelectedRow(bool onlyTicked = false)
        {
            if (_multiSelect || onlyTicked)
                return _items.Where(w => w.Selected).ToList();

            T current = CurrentItem;
            return current == null ? new List<T>() : new List<T> { current };
        }

        /// <summary>
        /// The filter the rows shown were last fetched with; null before the first fetch.
        /// </summary>
        public GenericFilter GetFilter()
        {
            return _provider?.Filter;
        }

        /// <summary>
        /// The IDs of the rows GetSelectedRow returns.
        /// </summary>
        public long[] GetSelectedIds()
        {
            return GetSelectedRow().Select(s => s.ID).ToArray();
        }

        /// <summary>
        /// Drops pending fetches and the rows; the repeater cannot load again afterwards.
        /// </summary>
        public void Dispose()
        {
            _generation++;
            _disposed = true;
            Loaded -= repeaterLoaded;
            _grid.RemoveHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(gridScrollChanged));
            _grid.ItemsSource = null;
            _items.Clear();
            _provider = null;
            _methodOpen = null;
        }

        #endregion Public

        #region Private

        private void repeaterLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded comes again each time the page is shown; the starting method runs once.
            Loaded -= repeaterLoaded;
            _methodOpen?.Invoke();
        }

        private void gridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer == null)
                return;

            _scrollViewer = scrollViewer;
            if (isAtEnd())
                loadNextPage();
        }

        /// <summary>
        /// Rows added may still leave the end of the list in view (a short page, a tall window):
        /// once the grid has laid them out, the next page is fetched if so.
        /// </summary>
        private void loadMoreAfterLayout()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isAtEnd())
                    loadNextPage();
            }), DispatcherPriority.Loaded);
        }

        private bool isAtEnd()
        {
            return _scrollViewer != null && _scrollViewer.VerticalOffset + _scrollViewer.ViewportHeight >= _scrollViewer.ExtentHeight - 1;
        }

        /// <summary>
        /// Fetches the page after the last loaded row and appends it.
        /// </summary>
        private void loadNextPage()
        {
            if (_loading || _disposed || _items.Count >= _totalCount)
                return;

            _loading = true;
            int generation = _generation;
            int startIndex = _items.Count;
            int count = Math.Min(_pageSize, _totalCount - startIndex);

            IItemsProvider<T> provider = _provider;
            Task.Run(() => provider.FetchRange(startIndex, count)).ContinueWith(t =>
            {
                if (generation != _generation)
                    return;

                _loading = false;
                if (t.IsFaulted)
                {
                    Logger.Error(t.Exception.GetBaseException());
                    return;
                }

                IList<T> rows = t.Result ?? new List<T>();
                // Fewer rows than asked for: the list has shrunk since the count, so it ends here.
                if (rows.Count < count)
                    _totalCount = startIndex + rows.Count;

                foreach (T row in rows)
                    _items.Add(row);

                loadMoreAfterLayout();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion Private
    }
}
