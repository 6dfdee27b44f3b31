/*
 * Shows a search dialog for picking one or several items. Refresh on the VirtualRepeater is
 * triggered on load, by the search button and by Return in the filter box. The repeater's
 * ViewItemsProvider calls GetFilter each time it needs rows, and GetFilter builds a ViewItemFilter
 * from the current text plus the price group and warehouse fixed at construction. In Single mode,
 * selection changes keep SelectedItem current, and a double click stores the row and closes with
 * DialogResult true. In Multiple mode a checkbox column is added, and setSelectedRows fills
 * SelectedItems from the repeater.
 */
using CR_ClientManagerService;
using Common;
using Common.Helper;
using Common.Helper.Extention;
using Common.StringFormat;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Model.View;
using NerpLabels;
using _Labels = NerpLabels._Labels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using static VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<Common.Model.View.ViewItemModel>;

namespace ClientModule.CS_ObjectProviders.Discovery
{
    /// <summary>
    /// Interaction logic for DiscoveryItem.xaml
    /// </summary>
    public partial class DiscoveryItem : DiscoveryAncestral
    {
        public DiscoveryItem(SelectionMode selectionMode, ClientManagerService clientManager, string startFilter = null, long? pricegroupId = null, long? warehouseId = null)
        {
            InitializeComponent();
            _client = clientManager;
            _pricegroupId= pricegroupId;
            _warehouseId = warehouseId;
            _service = new Client.Services.Service(_client);
            // The base setup runs before the filter box, provider and repeater are prepared, so
            // SelectionMode is already set when InitColumnsBinding later reads it.
            DiscoveryInit(selectionMode, _Labels.Labels.DiscoveryItems, WindowsDictionary.EnumModuleDictionary);

            // A null start filter becomes empty so Trim below cannot fail; for example " abc " is
            // shown as "abc".
            if (startFilter == null)
            {
                startFilter = "";
            }
            Filter.Text = startFilter.Trim();

            // GetFilter is passed as a callback rather than a built filter, so every refresh sees
            // the text as it is at that moment.
            _provider = new Client.ObjectProviders.ViewItemsProvider(_service, GetFilter);

            // InitColumnsBinding is handed over to build the grid columns; the last argument is
            // true only for Multiple selection.
            _virtualNavigator = new VirtualRepeater<ViewItemModel>(_provider, InitColumnsBinding, 100, selectionMode == SelectionMode.Multiple);

            MainDockPanel.LastChildFill = true;
            MainDockPanel.Children.Add(_virtualNavigator);

            // Double click closes the dialog only in Single mode; in Multiple mode the user must
            // confirm through the base dialog.
            if (selectionMode == SelectionMode.Single)
            {
                _virtualNavigator.OnMouseDoubleClick += _virtualNavigator_OnMouseDoubleClick;
            }
            _virtualNavigator.OnSelectionChanged += _virtualNavigator_OnSelectionChanged;

            Filter.PreviewKeyDown += filterPreviewKeyDown;
            Button_Search.Click += btnSearch_Click;

            this.Closing += DiscoveryItem_Closing;


            this.Loaded += onLoaded;
        }

        #region Public Properties
        /// <summary>
        /// Set by the selection handlers in Single mode and by setSelectedRows; cleared when the
        /// dialog closes with DialogResult false.
        /// </summary>
        public ViewItemModel? SelectedItem { get; set; }
        public ViewItemModel[] SelectedItems { get; set; }
        #endregion

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            _virtualNavigator.Refresh();
        }
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            _virtualNavigator.Refresh();
        }
        #region VirtualRepeater filter
        /// <summary>
        /// Builds the filter used by the provider; the same upper-cased text goes into Description,
        /// ItemCode and Barcode unless it matches the P|number form.
        /// </summary>
        private GenericFilter GetFilter()
        {
            string? s = null;
            int? i = null;

            // some clickable element was clicked, need to get filter info from UI thread
            Dispatcher.Invoke(() =>
            {
                if (!Filter.Text.IsNullOrEmpties())
                {
                    s = Filter.Text.ToUpper();
                }
            });
            //if plu mode deconstruct the parameter
            if (s != null && s.Contains("|"))
            {
                var items = s.Split('|');
                if (items.Length == 2 && items[0] == "P" && int.TryParse(items[1], out int num))
                {
                    i = num;
                    s = null;
                }
            }

            return new ViewItemFilter(true)
            {

                Description = s,
                ItemCode = s,
                Barcode = s,
                PriceGroupId = _pricegroupId,
                Plu = i,
                WarehouseId = _warehouseId
            };
        }
        #endregion

        #region VirtualRepeater init
        /// <summary>
        /// Called back by the repeater with its grid. Star widths share the space left after the
        /// Auto columns in the ratio 4 : 1 : 1 : 1.5, so Description gets 4/7.5, about 53%.
        /// </summary>
        private void InitColumnsBinding(DataGrid gridView)
        {
            MessageDictonaryManager.Instance();

            //create checkboxes only in case of multiple selection mode
            if (SelectionMode == SelectionMode.Multiple)
            {
                // The checkbox column is the only editable one and reports to SelectorHandler from
                // the base class.
                SelectorColumn = new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), isReadOnly: false, true, gridView, SelectorHandler);
                gridView.Columns.Add(SelectorColumn);
            }

            gridView.Columns.Add(
                new DataGridColumnTxt
                    ("ItemCode"
                    , _Labels.Labels.ItemCode
                    , new DataGridLength(1, DataGridLengthUnitType.Auto)
                    , isReadOnly: true
                    , ""
                    ));

            gridView.Columns.Add(
                new DataGridColumnTxt
                    ("Description"
                    , _Labels.Labels.Description
                    , new DataGridLength(4, DataGridLengthUnitType.Star)
                    , isReadOnly: true
                    , ""
                    ));

            gridView.Columns.Add(
               new DataGridColumnTxt
                   ("VatCode"
                   , _Labels.Labels.VatCode
                   , new DataGridLength(1, DataGridLengthUnitType.Star)
                   , isReadOnly: true
                   , ""
                   ));

            gridView.Columns.Add(
                new DataGridColumnTxt("Quantity"
                    , _Labels.Labels.Stock
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                    , isReadOnly: true
                    , LR_StringFormat.Numeric2Digit
                    , System.Windows.Data.BindingMode.TwoWay
                    )
                );

            gridView.Columns.Add(
                new DataGridColumnTxt("Price"
                    , _Labels.Labels.Price
                    , new DataGridLength(1.5, DataGridLengthUnitType.Star)
                    , isReadOnly: true
                    , LR_StringFormat.CurrencyDateGridColumn
                    , System.Windows.Data.BindingMode.TwoWay
                    )
                );

            gridView.Columns.Add(
                   new DataGridCheckBoxColumnCustom("PromoSell"
                    , _Labels.Labels.Promo
                    , new DataGridLength(1, DataGridLengthUnitType.Auto)
                    , isReadOnly: true, false
                    , gridView
                    )
                );

        }
        #endregion

        #region VirtualRepeater events handlers
        /// <summary>
        /// Only wired in Single mode. It takes the grid's selected row, and a click on empty space
        /// leaves SelectedItem null with the dialog still open.
        /// </summary>
        private void _virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectedItem = null;

            DataGrid? dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                ViewItemModel? itemModel = dataGrid.SelectedItem as ViewItemModel;
                if (itemModel != null)
                {
                    SelectedItem = itemModel;
                    // we are here in virtualNavigator_OnMouseDoubleClick, original dialog will be closed
                    // we need to schedule selection code in Dispatcher with later priority
                    Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            DialogResult = true;
                            Close();
                        }),
                        System.Windows.Threading.DispatcherPriority.Input
                    );
                }
            }
        }
        #endregion


        /// <summary>
        /// Gives the base class access to the repeater without it knowing the item type.
        /// </summary>
        protected override object? GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        /// <summary>
        /// Mirrors the grid selection into SelectedItem, so the property is null whenever no
        /// ViewItemModel is selected.
        /// </summary>
        private void _virtualNavigator_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedItem = null;

            DataGrid? dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                ViewItemModel? itemModel = dataGrid.SelectedItem as ViewItemModel;
                if (itemModel != null)
                {
                    SelectedItem = itemModel;
                }
            }
        }


        #region events handlers
        private void filterPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _virtualNavigator.Refresh();
                // Marking Return as handled stops it from reaching other handlers after the
                // refresh.
                e.Handled = true;     // beep protection / sound protection
            }
        }
        /// <summary>
        /// Only an explicit false clears the selection; DialogResult is a bool?, so null does not
        /// match the comparison.
        /// </summary>
        private void DiscoveryItem_Closing(object? sender, CancelEventArgs e)
        {
            try
            {
                if (DialogResult == false) // not selected
                {
                    SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                // Any error while closing is logged, and the dialog is reported as not selected.
                Logger.Error(ex);
                DialogResult = false;
            }
        }
        #endregion

        #region SetSelectedRows
        /// <summary>
        /// Resets both results first so stale values from an earlier call never remain, then fills
        /// only the one that matches the selection mode.
        /// </summary>
        protected override void setSelectedRows()
        {
            SelectedItem = null;
            SelectedItems = System.Array.Empty<ViewItemModel>();

            List<ViewItemModel> l = _virtualNavigator.GetSelectedRow(false);

            if (l != null)
            {
                if (SelectionMode == SelectionMode.Single)
                {
                    // In Single mode only the first returned row is kept.
                    SelectedItem = l?.Cast<ViewItemModel>().First();
                }
                else
                {
                    SelectedItems = l.Cast<ViewItemModel>().ToArray();
                }
            }
        }
        #endregion

        #region Disposition and finalization
        /// <summary>
        /// Disposes the repeater and drops the references so the provider and its callbacks can be
        /// collected.
        /// </summary>
        protected override void OnDispose()
        {
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        /// <summary>
        /// There is nothing to release at finalization.
        /// </summary>
        protected override void OnFinalize()
        {
        }
        #endregion

        #region Privates properties
        private VirtualRepeater<ViewItemModel>? _virtualNavigator;
        private IItemsProvider<ViewItemModel>? _provider;
        private Client.Services.Service _service;
        private ClientManagerService _client;

        /// <summary>
        /// Copied unchanged into every ViewItemFilter built by GetFilter.
        /// </summary>
        private long? _pricegroupId;
        private long? _warehouseId;
        #endregion
    }
}
