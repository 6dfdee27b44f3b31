/*
 * A dialog that lets the user pick one or several item-variant stock rows from a list the caller
 * passes in. The constructor builds a Repeater grid over that list, and the Repeater calls
 * InitColumnsBinding to lay out its columns. Selection changes and, in single mode, a double-click
 * fill SelectedItem. The search button narrows the grid by description. The closing handler and
 * setSelectedRows decide what SelectedItem and SelectedItems hold once the window is gone, so
 * callers should read them only after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ClientModule.CS_ObjectProviders;
using Common.Helper.Extention;
using Common.Model;
using Common.MessageDictionary;
using Common.Helper;
using System.Windows.Threading;

using System.Windows.Data;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace ClientModule.CS_ObjectProviders.Discovery
{
    /// <summary>
    /// Interaction logic for DiscoveryItemStockVariant.xaml
    /// </summary>
    using Client.Services;
    using CR_ClientManagerService;
    using NerpLabels._Labels;

    public partial class DiscoveryItemStockVariant : DiscoveryAncestral
    {
        /// <summary>
        /// Result in single mode; it is kept in step with the grid's current row and cleared on a
        /// cancelled close.
        /// </summary>
        public ItemVariantStockModel SelectedItem { get; set; }
        /// <summary>
        /// Result in multiple mode; setSelectedRows sets it to an empty array, never null, when no
        /// row is selected.
        /// </summary>
        public ItemVariantStockModel[] SelectedItems { get; set; }


        private Repeater<ItemVariantStockModel> _navigator;
        private Service _service;
        private ClientManagerService _client;
        /// <summary>
        /// The full, unfiltered list; every search filters this list again rather than the rows
        /// currently shown.
        /// </summary>
        List<ItemVariantStockModel> _source;

        /// <summary>
        /// A null startFilter is treated as empty. The Repeater receives the whole source, so the
        /// filter text shown at start does not narrow the rows until search is clicked.
        /// </summary>
        public DiscoveryItemStockVariant(List<ItemVariantStockModel> source, System.Windows.Controls.SelectionMode selectionMode, ClientManagerService clientManager, string startFilter = null)
        {
            InitializeComponent();

            _client = clientManager;
            _source = source;


            _service = new Service(_client);

            DiscoveryInit(selectionMode, Labels.DiscoveryVariant, WindowsDictionary.ItemDiscovery);

            if (startFilter == null) startFilter = "";


            this.Filter.Text = startFilter.Trim();

            // The last argument is true only for Single mode, which tells the Repeater whether it
            // works as a single-selection grid.
            _navigator = new Repeater<ItemVariantStockModel>(this._source, InitColumnsBinding, selectionMode==System.Windows.Controls.SelectionMode.Single);

            MainDockPanel.LastChildFill = true;
            MainDockPanel.Children.Add(this._navigator);

            // Double-click closes the dialog with one row, so it is wired only when a single pick
            // is possible.
            if((int)selectionMode == (int)System.Windows.Controls.SelectionMode.Single)
            {
                _navigator.OnMouseDoubleClick += _virtualNavigator_OnMouseDoubleClick;
            }
            


            _navigator.OnSelectionChanged += _virtualNavigator_OnSelectionChanged;
            this.Filter.PreviewKeyDown += new KeyEventHandler(filterPreviewKeyDown);
            this.Button_Search.Click += new RoutedEventHandler(btnSearch_Click);
            this.Closing += DiscoveryItem_Closing;
        }

        
        /// <summary>
        /// Reads the filter box on the UI thread and lower-cases it, then shows the source rows
        /// whose Description contains it. For example, "Red" matches "Dark RED shirt". A null
        /// Description counts as empty, and an empty filter shows every row.
        /// </summary>
        void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            string filterText = null;
            Dispatcher.Invoke(() => { if (Filter != null && !Filter.Text.IsNullOrEmpties()) filterText = Filter.Text.ToLower(); });
            _navigator.Refresh(_source.Where(w => string.IsNullOrEmpty(filterText) || (w.Description ?? "").ToLower().Contains(filterText)).ToList());
        }

        /// <summary>
        /// Callback for the Repeater that adds the columns to its grid. Star widths 5:2:2:3:2 split
        /// the remaining width out of 14 parts, so Description gets 5/14. Both variant-description
        /// columns use the VariantCode header.
        /// </summary>
        void InitColumnsBinding(DataGrid gridView)
        {
            MessageDictonaryManager messageDictionaryManager = MessageDictonaryManager.Instance();

            // The checkbox column bound to Selected exists only in Multiple mode, where rows are
            // ticked instead of clicked.
            if (SelectionMode == System.Windows.Controls.SelectionMode.Multiple)
            {
                this.SelectorColumn = new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler);
                gridView.Columns.Add(this.SelectorColumn);
            }

            gridView.Columns.Add(new DataGridColumnTxt("Description", Labels.Description, new DataGridLength(5, DataGridLengthUnitType.Star),
                            true, "", BindingMode.OneWay));

            
            gridView.Columns.Add(new DataGridColumnTxt("VariantDescription1", Labels.VariantCode, new DataGridLength(2, DataGridLengthUnitType.Star),
                true, "", BindingMode.OneWay));


            gridView.Columns.Add(new DataGridColumnTxt("VariantDescription2", Labels.VariantCode, new DataGridLength(2, DataGridLengthUnitType.Star),
                true, "", BindingMode.OneWay));


            gridView.Columns.Add(new DataGridColumnTxt("Warehouse", Labels.Warehouse, new DataGridLength(3, DataGridLengthUnitType.Star),
                            true, "", BindingMode.OneWay));

            gridView.Columns.Add(new DataGridColumnTxt("Quantity", Labels.Quantity, new DataGridLength(2, DataGridLengthUnitType.Star),
                true, "", BindingMode.OneWay));

        }



        /// <summary>
        /// The close is queued at Input priority so the double-click event finishes before
        /// DialogResult is set and the window shuts.
        /// </summary>
        void _virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.SelectedItem = null;
            var dg = sender as DataGrid;
            if (dg != null)
            {
                var selected = dg.SelectedItem as ItemVariantStockModel;
                if (selected != null)
                {
                    this.SelectedItem = selected;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.DialogResult = true;
                        this.Close();
                    }), DispatcherPriority.Input);
                }
            }
        }

        protected override object GetVirtualNavigator()
        {
            return _navigator;
        }

        /// <summary>
        /// Clears first, so an empty selection or a row of another type leaves SelectedItem null.
        /// </summary>
        void _virtualNavigator_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedItem = null;
            var dg = sender as DataGrid;
            if (dg != null)
            {
                var selected = dg.SelectedItem as ItemVariantStockModel;
                if (selected != null)
                {
                    this.SelectedItem = selected;
                }
            }
        }


        /// <summary>
        /// Marks Return as handled so the key goes no further than the filter box.
        /// </summary>
        void filterPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                e.Handled = true;
            }
        } //private void filterPreviewKeyDown(object sender, KeyEventArgs e) 


        /// <summary>
        /// DialogResult is a nullable bool, so this clears the pick only on an explicit false. A
        /// close that never set DialogResult leaves it as null, not false, and SelectedItem is
        /// kept.
        /// </summary>
        void DiscoveryItem_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.DialogResult == false)
                {
                    this.SelectedItem = null;
                }
            }
            catch (Exception loc)
            {
                Logger.Error(loc, 1000, "DiscoveryItem_Closing");
                this.DialogResult = false;
            }
        } // void DiscoveryItem_Closing

        /// <summary>
        /// Resets both results, then fills one of them from the Repeater's selected rows: the first
        /// row in Single mode, or all rows otherwise.
        /// </summary>
        protected override void setSelectedRows()
        {
            this.SelectedItem = null;
            this.SelectedItems = new ItemVariantStockModel [0];
            var selected = _navigator.GetSelectedRow();
            if (selected != null)
            {

                if (SelectionMode ==  System.Windows.Controls.SelectionMode.Single)
                    this.SelectedItem = selected != null ? selected.Cast<ItemVariantStockModel>().First() : null;
                else
                    this.SelectedItems = selected.Cast<ItemVariantStockModel>().ToArray();
            } //if (selected != null)
        }//protected override void setSelectedRows()


        protected override void OnDispose()
        {
            this._navigator = null;
        }

        protected override void OnFinalize()
        {
        }
    } //partial class DiscoveryItemStockVariant
} //namespace ClientModule.CS_ObjectProviders.Discovery
