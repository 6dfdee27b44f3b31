using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Helper;
using Common.Model;
using VisualApplicationFramework.Controls.Virtualization;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A combo box whose records come through a provider, a page at a time: the first page when
    /// the list is opened, the next one each time the user scrolls to its end. A value set before
    /// its record is loaded (a binding, code) loads the first page again, so that a provider whose
    /// filter reads the selected value returns that record. Refresh loads it again from the start.
    /// </summary>
    public class VirtualComboBox<T> : ComboBox where T : Models
    {
        #region Members

        private readonly IItemsProvider<T> _provider;
        private readonly int _pageSize;
        private readonly ObservableCollection<T> _items = new ObservableCollection<T>();
        private int _count = -1;
        private bool _loading;
        private bool _resolving;

        #endregion Members

        #region Constructors

        public VirtualComboBox(IItemsProvider<T> provider, int pageSize, string displayMemberPath, string selectedValuePath = "ID")
        {
            _provider = provider;
            _pageSize = pageSize > 0 ? pageSize : 20;
            DisplayMemberPath = displayMemberPath;
            SelectedValuePath = selectedValuePath;
            ItemsSource = _items;
            MinWidth = 150;

            DropDownOpened += (sender, e) =>
            {
                if (_count < 0)
                    loadNextPage();
            };
            AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(scrollChanged));
        }

        #endregion Constructors

        #region Public

        /// <summary>
        /// Drops the records loaded and loads the first page again (the provider's filter is read
        /// now); the selected value is kept.
        /// </summary>
        public void Refresh()
        {
            object selectedValue = SelectedValue;
            _items.Clear();
            _count = -1;
            loadNextPage();
            if (selectedValue != null)
                SelectedValue = selectedValue;
        }

        #endregion Public

        #region ComboBox override

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // A value whose record is not loaded yet: load again, once, for the provider to find it.
            if (e.Property == SelectedValueProperty && e.NewValue != null && SelectedItem == null && !_loading && !_resolving)
            {
                _resolving = true;
                try
                {
                    Refresh();
                }
                finally
                {
                    _resolving = false;
                }
            }
        }

        #endregion ComboBox override

        #region Private

        /// <summary>
        /// Adds the next page of records (nothing once every record is loaded).
        /// </summary>
        private void loadNextPage()
        {
            if (_loading)
                return;

            _loading = true;
            try
            {
                if (_count < 0)
                    _count = _provider.FetchCount();

                if (_items.Count >= _count)
                    return;

                IList<T> page = _provider.FetchRange(_items.Count, _pageSize) ?? new List<T>();
                foreach (T model in page.Where(w => w != null))
                    _items.Add(model);

                // A page shorter than asked means there is no more to load.
                if (page.Count < _pageSize)
                    _count = _items.Count;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                _loading = false;
            }
        }

        private void scrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.OriginalSource is ScrollViewer scrollViewer && scrollViewer.ExtentHeight > 0
                && scrollViewer.VerticalOffset + scrollViewer.ViewportHeight >= scrollViewer.ExtentHeight - 1)
                loadNextPage();
        }

        #endregion Private
    }
}
