/*
 * Shows a searchable, virtualized list of groups in a dialog and reports the group or groups the
 * user picks. The constructor builds a GroupsProvider that calls back into GetFilter for the
 * current search text, warehouse and group type. It then places a VirtualRepeater in the dock
 * panel and wires its events. Loading the window, the search button and Return in the filter box
 * each refresh the repeater. Single mode returns SelectedItem by double-click or selection, while
 * multiple mode adds a checkbox column and fills SelectedItems through setSelectedRows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Reporting.WinForms;
using Client;
using ClientModule.CS_ObjectProviders;
using Common;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using System.ComponentModel;
using Client.ObjectProviders;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Client.Services;
using Xceed.Wpf.Toolkit;
using Common.StringFormat;
using System.Linq;
using System.Windows.Input;
using _Labels = CynerenLabels._Labels;

namespace ClientModule.CS_ObjectProviders.Discovery
{
    public partial class DiscoveryGroup : DiscoveryAncestral
    {
        #region dataMember

        private VirtualRepeater<GroupsModel> _virtualNavigator;
        private IItemsProvider<GroupsModel> _provider;
        private Client.Services.Service _service;
        private ClientManagerService _client;
        /// <summary>
        /// Optional warehouse, passed unchanged into every GroupsFilter; null is forwarded as is.
        /// </summary>
        private long? _warehouseId;
        private GroupsType _groupType;

        #endregion

        #region property

        /// <summary>
        /// Set and cleared by the selection, double-click and close handlers, so after the dialog
        /// closes it holds the last selected group unless the result was false.
        /// </summary>
        public GroupsModel SelectedItem { get; set; }
        /// <summary>
        /// Filled only by setSelectedRows in multiple mode; in single mode it is left as an empty
        /// array.
        /// </summary>
        public GroupsModel[] SelectedItems { get; set; }

        #endregion

        #region construcotr

        public DiscoveryGroup(SelectionMode selectionMode, ClientManagerService clientManager, string startFilter,
            long? warehouseId, GroupsType groupsType)
        {
            InitializeComponent();
            _client = clientManager;
            _warehouseId = warehouseId;
            _groupType = groupsType;
            _service = new Client.Services.Service(_client);
            DiscoveryInit(selectionMode, _Labels.Labels.DiscoveryGroups, WindowsDictionary.Discovery);
            // A null start filter becomes empty so Trim below cannot fail; "  abc " shows as
            // "abc".
            if (startFilter == null)
            {
                startFilter = "";
            }
            Filter.Text = startFilter.Trim();

            // GetFilter is passed as a callback rather than a value, so each refresh reads the
            // filter box afresh.
            _provider = new Client.ObjectProviders.GroupsProvider(_service, GetFilter);
            _virtualNavigator =
                new VirtualRepeater<GroupsModel>(_provider, InitColumnsBinding, 100, selectionMode == SelectionMode.Multiple);
            MainDockPanel.LastChildFill = true;
            MainDockPanel.Children.Add(_virtualNavigator);

            // Double-click closes the dialog with the clicked row, so it is wired only for single
            // selection.
            if (selectionMode == SelectionMode.Single)
            {
                _virtualNavigator.OnMouseDoubleClick += _virtualNavigator_OnMouseDoubleClick;
            }
            _virtualNavigator.OnSelectionChanged += _virtualNavigator_OnSelectionChanged;

            Filter.PreviewKeyDown += filterPreviewKeyDown;
            Button_Search.Click += btnSearch_Click;

            Closing += DiscoveryItem_Closing;
            Loaded += onLoaded;
        }

        #endregion

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            _virtualNavigator.Refresh();
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            _virtualNavigator.Refresh();
        }

        private GenericFilter GetFilter()
        {
            string s = null;
            // Invoke runs the read synchronously on the window's UI thread, so GetFilter works
            // whichever thread the provider calls it from, and s is set before the filter is
            // built.
            Dispatcher.Invoke(new System.Action(() =>
                {
                    if (Filter?.Text.IsNullOrEmpties() == false)
                    {
                        // Text is lowercased but not trimmed; an empty box leaves s null, so no
                        // name condition is set.
                        s = Filter.Text.ToLower();
                    }

                }
            ));

            var filt = new GroupsFilter(_groupType, _warehouseId, false, "", false, false);
            filt.GroupName = s;
            return filt;
        }

        private void InitColumnsBinding(DataGrid gridView)
        {
            MessageDictonaryManager.Instance();

            // In multiple mode a 30-pixel checkbox column bound to Selected goes first, is stored
            // in SelectorColumn and is wired to SelectorHandler.
            if (SelectionMode == SelectionMode.Multiple)
            {
                SelectorColumn = new DataGridCheckBoxColumnCustom("Selected", "",
                    new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView,
                    SelectorHandler);
                gridView.Columns.Add(SelectorColumn);
            }

            // The code column sizes to its content; the name column is the only star column, so it
            // takes all remaining width and its weight of 4 changes nothing on its own.
            gridView.Columns.Add(new DataGridColumnTxt("GroupCode", _Labels.Labels.GroupCode,
                new DataGridLength(1, DataGridLengthUnitType.Auto)));
            gridView.Columns.Add(new DataGridColumnTxt("GroupName", _Labels.Labels.Description,
                new DataGridLength(4, DataGridLengthUnitType.Star)));
            
        }

        private void _virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectedItem = null;

            var grid = sender as DataGrid;

            if (grid != null)
            {
                var groupItemsModel = grid.SelectedItem as GroupsModel;
                if (groupItemsModel != null)
                {
                    SelectedItem = groupItemsModel;
                    // The close is queued at Input priority instead of run inside the mouse
                    // handler, so the double-click finishes being processed before the window
                    // closes with DialogResult true.
                    Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                    {
                        DialogResult = true;
                        Close();
                    }));
                }
            }
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        private void _virtualNavigator_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reset first so a selection change to no row, or to a non-group item, leaves
            // SelectedItem null.
            SelectedItem = null;
            var grid = sender as DataGrid;
            if (grid != null)
            {
                var groupItemsModel = grid.SelectedItem as GroupsModel;
                if (groupItemsModel != null)
                {
                    SelectedItem = groupItemsModel;
                }
            }
        }

        private void filterPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return triggers the same refresh as the search button and is marked handled so it
            // goes no further.
            if (e.Key == Key.Return)
            {
                _virtualNavigator.Refresh();
                e.Handled = true;
            }
        }

        private void DiscoveryItem_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // DialogResult is nullable; only an explicit false clears the selection, and a
                // null result leaves it as it was.
                if (DialogResult == false)
                {
                    SelectedItem = null;
                }
            }
            catch (Exception e2)
            {
                // Any error here is logged and the dialog is marked cancelled.
                Logger.Error(e2);
                DialogResult = false;
            }
        }

        protected override void setSelectedRows()
        {
            // Both results are reset first, so a null row set leaves SelectedItem null and
            // SelectedItems empty.
            SelectedItem = null;
            SelectedItems = new GroupsModel[] { };
            var rows = _virtualNavigator.GetSelectedRow();
            if (rows != null)
            {
                if (SelectionMode == SelectionMode.Single)
                {
                    // Single mode keeps only the first selected row.
                    SelectedItem = rows?.Cast<GroupsModel>().First();
                }
                else
                {
                    SelectedItems = rows.Cast<GroupsModel>().ToArray();
                }
            }
        }

        protected override void OnDispose()
        {
            // Disposes the repeater and drops the references to it and to the provider.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
