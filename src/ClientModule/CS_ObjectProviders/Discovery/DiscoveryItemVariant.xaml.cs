/*
 * A dialog that lets the user pick one or several item-variant line rows from a list the caller
 * passes in. The constructor wraps that list in a Repeater grid, whose columns InitColumnsBinding
 * defines. Grid selection and, in single mode, a double-click set SelectedItem. setSelectedRows
 * and the closing handler fix the final values of SelectedItem and SelectedItems. The start filter
 * only fills the filter box; nothing in this class reads it back to narrow the rows.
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
    /// Interaction logic for DiscoveryItemVariant.xaml
    /// </summary>
    using Client.Services;
    using CR_ClientManagerService;
    using NerpLabels._Labels;

    public partial class DiscoveryItemVariant : DiscoveryAncestral
    {
        /// <summary>
        /// Result in single mode; it follows the grid's current row and is cleared when the dialog
        /// closes with a false result.
        /// </summary>
        public ItemVariantLineModel SelectedItem { get; set; }
        /// <summary>
        /// Result in multiple mode; setSelectedRows makes it an empty array rather than null when
        /// nothing is selected.
        /// </summary>
        public ItemVariantLineModel[] SelectedItems { get; set; }


        private Repeater<ItemVariantLineModel> _navigator;
        private Service _service;
        private ClientManagerService _client;
        List<ItemVariantLineModel> _source;

        /// <summary>
        /// startFilter must be passed, but null is accepted and turned into an empty string before
        /// it is trimmed into the filter box.
        /// </summary>
        public DiscoveryItemVariant(List<ItemVariantLineModel> source, System.Windows.Controls.SelectionMode selectionMode, ClientManagerService clientManager, string startFilter)
        {
            InitializeComponent();

            _client = clientManager;
            _source = source;


            _service = new Service(_client);

            DiscoveryInit(selectionMode, Labels.DiscoveryVariant, WindowsDictionary.ItemDiscovery);

            if (startFilter == null) startFilter = "";


            this.Filter.Text = startFilter.Trim();

            // The flag is true only in Single mode and tells the Repeater whether it is a
            // single-selection grid.
            _navigator = new Repeater<ItemVariantLineModel>(this._source, InitColumnsBinding, selectionMode==System.Windows.Controls.SelectionMode.Single);

            MainDockPanel.LastChildFill = true;
            MainDockPanel.Children.Add(this._navigator);

            if((int)selectionMode == (int)System.Windows.Controls.SelectionMode.Single)
            {
                _navigator.OnMouseDoubleClick += _virtualNavigator_OnMouseDoubleClick;
            }


            _navigator.OnSelectionChanged += _virtualNavigator_OnSelectionChanged;
            this.Filter.PreviewKeyDown += new KeyEventHandler(filterPreviewKeyDown);
            this.Closing += DiscoveryItem_Closing;
        }

        /// <summary>
        /// Called by the Repeater to build its columns. Unlike the stock dialog, these columns bind
        /// TwoWay to VariantCode, Description, _warehouse and _quantity. Star widths 1:5:3:2 give
        /// Description 5/11 of the remaining width.
        /// </summary>
        void InitColumnsBinding(DataGrid gridView)
        {
            MessageDictonaryManager messageDictionaryManager = MessageDictonaryManager.Instance();

            // A 30-pixel checkbox column bound to Selected is added only when several rows may be
            // chosen.
            if (SelectionMode == System.Windows.Controls.SelectionMode.Multiple)
            {
                this.SelectorColumn = new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler);
                gridView.Columns.Add(this.SelectorColumn);
            }

            gridView.Columns.Add(new DataGridColumnTxt("VariantCode", Labels.VariantCode, new DataGridLength(1, DataGridLengthUnitType.Star),
                true, "", BindingMode.TwoWay));

            gridView.Columns.Add(new DataGridColumnTxt("Description", Labels.Description, new DataGridLength(5, DataGridLengthUnitType.Star),
                 true, "", BindingMode.TwoWay));

            gridView.Columns.Add(new DataGridColumnTxt("_warehouse", Labels.Warehouse, new DataGridLength(3, DataGridLengthUnitType.Star),
                 true, "", BindingMode.TwoWay));

            gridView.Columns.Add(new DataGridColumnTxt("_quantity", Labels.Quantity, new DataGridLength(2, DataGridLengthUnitType.Star),
                true, "", BindingMode.TwoWay));

        }

        /// <summary>
        /// Stores the clicked row, then sets DialogResult and closes through a BeginInvoke at Input
        /// priority, after the mouse event has been handled.
        /// </summary>
        void _virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.SelectedItem = null;
            var dg = sender as DataGrid;
            if (dg != null)
            {
                var selected = dg.SelectedItem as ItemVariantLineModel;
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
        /// Resets to null first, so a cleared selection leaves no stale pick behind.
        /// </summary>
        void _virtualNavigator_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedItem = null;
            var dg = sender as DataGrid;
            if (dg != null)
            {
                var selected = dg.SelectedItem as ItemVariantLineModel;
                if (selected != null)
                {
                    this.SelectedItem = selected;
                }
            }
        }


        /// <summary>
        /// Swallowing Return keeps the key from routing past the filter box.
        /// </summary>
        void filterPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                e.Handled = true;
            }
        } //private void filterPreviewKeyDown(object sender, KeyEventArgs e) 


        /// <summary>
        /// Only an explicit false result clears the pick. A null DialogResult, as when the window
        /// closes without one being set, keeps SelectedItem.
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
        /// Both results start empty. A non-null selection then fills SelectedItem with its first
        /// row in Single mode, or SelectedItems with every row otherwise.
        /// </summary>
        protected override void setSelectedRows()
        {
            this.SelectedItem = null;
            this.SelectedItems = new ItemVariantLineModel[0];
            var selected = _navigator.GetSelectedRow();
            if (selected != null)
            {

                if (SelectionMode ==  System.Windows.Controls.SelectionMode.Single)
                    this.SelectedItem = selected != null ? selected.Cast<ItemVariantLineModel>().First() : null;
                else
                    this.SelectedItems = selected.Cast<ItemVariantLineModel>().ToArray();
            } //if (selected != null)
        }//protected override void setSelectedRows()


        protected override void OnDispose()
        {
            this._navigator = null;
        }

        protected override void OnFinalize()
        {
        }
    } //partial class DiscoveryItemVariant
} //namespace ClientModule.CS_ObjectProviders.Discovery
