/*
 * Shows a search dialog for choosing one or several suppliers. It is built like the item dialog,
 * with a SuppliersProvider and a single Society column. Refresh on the VirtualRepeater runs on
 * load, on the search button and on Return in the filter box. The provider then calls GetFilter,
 * which reads the box on the UI thread and puts the lower-cased text into a SuppliersFilter. In
 * Single mode, selection and double click set SelectedItem, and a double click closes with
 * DialogResult true. In Multiple mode a checkbox column is added, and setSelectedRows fills
 * SelectedItems.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Common;
using NerpLabels;
using _Labels = NerpLabels._Labels;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Common.StringFormat;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Client.ObjectProviders;
using Client.Services;
using Common.Model.Filter;
using Common.Model;
using Common.MessageDictionary;
using Common.Helper;
using Common.Helper.Extention;
using System;
using CR_ClientManagerService;
using Common.Model.View;

namespace ClientModule.CS_ObjectProviders.Discovery
{
    /// <summary>
    /// Interaction logic for DiscoverySupplier.xaml
    /// </summary>
    public partial class DiscoverySupplier : DiscoveryAncestral
    {
        public DiscoverySupplier(SelectionMode selectionMode, ClientManagerService clientManager, string startFilter)
        {
            InitializeComponent();
            _client = clientManager;
            _service = new Client.Services.Service(_client);
            DiscoveryInit(selectionMode, _Labels.Labels.DiscoverySupplier, WindowsDictionary.EnumModuleDictionary);

            // A null start filter becomes empty before Trim; for example "  acme " is shown as
            // "acme".
            if (startFilter == null)
            {
                startFilter = "";
            }
            Filter.Text = startFilter.Trim();

            // GetFilter is passed as a callback so each refresh uses the current text rather than
            // the start filter.
            _provider = new SuppliersProvider(_service, GetFilter);

            // The last argument is true only in Multiple mode, matching the checkbox column added
            // in InitColumnsBinding.
            _virtualNavigator = new VirtualRepeater<SupplierModel>(_provider, InitColumnsBinding, 100, selectionMode == SelectionMode.Multiple);

            MainDockPanel.LastChildFill = true;
            MainDockPanel.Children.Add(_virtualNavigator);

            // Double click selects and closes only in Single mode.
            if (selectionMode == SelectionMode.Single)
            {
                _virtualNavigator.OnMouseDoubleClick += virtualNavigator_OnMouseDoubleClick;
            }
            _virtualNavigator.OnSelectionChanged += virtualNavigator_OnSelectionChanged;

            Filter.PreviewKeyDown += filterPreviewKeyDown;
            Button_Search.Click += btnSearch_Click;

            this.Closing += discovery_Closing;

            this.Loaded += onLoaded;
        }

        #region Public Properties
        /// <summary>
        /// Kept current by the selection handlers and cleared on close with DialogResult false;
        /// SelectedItems is filled only by setSelectedRows.
        /// </summary>
        public SupplierModel? SelectedItem { get; set; }
        public SupplierModel[] SelectedItems { get; set; }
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
        /// Unlike the item dialog, the text is lower-cased and goes only into Society, with no
        /// special form parsed.
        /// </summary>
        private GenericFilter GetFilter()
        {
            string? s = null;

            // some clickable element was clicked, need to get filter info from UI thread
            Dispatcher.Invoke(() =>
            {
                if (!Filter.Text.IsNullOrEmpties())
                {
                    s = Filter.Text.ToLower();
                }
            });

            return new SuppliersFilter("", null, false, false)
            {
                Society = s
            };
        }
        #endregion

        #region VirtualRepeater init
        /// <summary>
        /// Called back by the repeater. The checkbox column exists only in Multiple mode and is the
        /// one editable column.
        /// </summary>
        private void InitColumnsBinding(DataGrid gridView)
        {
            MessageDictonaryManager.Instance();

            //create checkboxes only in case of multiple selection mode
            if (SelectionMode == SelectionMode.Multiple)
            {
                SelectorColumn = new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), isReadOnly: false, true, gridView, SelectorHandler);
                gridView.Columns.Add(SelectorColumn);
            }

            gridView.Columns.Add(
                new DataGridColumnTxt
                    ("Society"
                    , _Labels.Labels.Society
                    , new DataGridLength(1, DataGridLengthUnitType.Auto)
                    , isReadOnly: true
                    , ""
                    ));
        }
        #endregion

        #region VirtualRepeater events handlers
        /// <summary>
        /// It takes the grid's selected row; if there is none, SelectedItem stays null and the
        /// dialog stays open.
        /// </summary>
        private void virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectedItem = null;

            DataGrid? dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                SupplierModel? supplierModel = dataGrid.SelectedItem as SupplierModel;
                if (supplierModel != null)
                {
                    SelectedItem = supplierModel;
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


        protected override object? GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        /// <summary>
        /// Resets SelectedItem on every change, so it is null whenever no SupplierModel is
        /// selected.
        /// </summary>
        private void virtualNavigator_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedItem = null;

            DataGrid? dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                SupplierModel? supplierModel = dataGrid.SelectedItem as SupplierModel;
                if (supplierModel != null)
                {
                    SelectedItem = supplierModel;
                }
            }
        }


        #region events handlers
        private void filterPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _virtualNavigator.Refresh();
                // Handling Return stops it from going on to other handlers after the refresh.
                e.Handled = true;     // beep protection / sound protection
            }
        }
        private void discovery_Closing(object? sender, CancelEventArgs e)
        {
            try
            {
                // Only an explicit false clears the selection; a null DialogResult does not match
                // the comparison.
                if (DialogResult == false) // not selected
                {
                    SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                // A failure while closing is logged, and the dialog is reported as not selected.
                Logger.Error(ex);
                DialogResult = false;
            }
        }
        #endregion

        #region SetSelectedRows
        /// <summary>
        /// Both results are reset before being filled, so a second call never returns the rows from
        /// an earlier one.
        /// </summary>
        protected override void setSelectedRows()
        {
            SelectedItem = null;
            SelectedItems = Array.Empty<SupplierModel>();

            List<SupplierModel> l = _virtualNavigator.GetSelectedRow(false);

            if (l != null)
            {
                if (SelectionMode == SelectionMode.Single)
                {
                    // In Single mode only the first returned row is used.
                    SelectedItem = l?.Cast<SupplierModel>().First();
                }
                else
                {
                    SelectedItems = l.Cast<SupplierModel>().ToArray();
                }
            }
        }
        #endregion

        #region Disposition and finalization
        /// <summary>
        /// Disposes the repeater and drops the provider reference, which holds the GetFilter
        /// callback.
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
        private VirtualRepeater<SupplierModel>? _virtualNavigator;
        private IItemsProvider<SupplierModel>? _provider;
        private Client.Services.Service _service;
        private ClientManagerService _client;
        #endregion
    }
}
