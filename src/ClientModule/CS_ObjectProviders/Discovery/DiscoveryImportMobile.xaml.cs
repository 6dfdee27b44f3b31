/*
 * Shows a virtualized list of imported documents of one import type in a dialog and returns the
 * one the user picks. The constructor starts with an empty filter box and creates an
 * ImportMobileProvider that calls GetFilter on each load. It then puts a VirtualRepeater in the
 * dock panel. Window load, the search button and Return in the filter box each refresh the list.
 * Double-click or a selection change sets SelectedItem, and only single selection produces a
 * result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Reporting.WinForms;
using Client;
using ClientModule.CS_ObjectProviders;
using Common;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Imports;
using CR_ClientManagerService;
using System.ComponentModel;
using Client.ObjectProviders;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Client.Services;
using Common.Model.Filter;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Common.StringFormat;
using _Labels = CynerenLabels._Labels;

namespace ClientModule.CS_ObjectProviders.Discovery
{
    public partial class DiscoveryImportMobile : DiscoveryAncestral
    {
        #region dataMember

        private VirtualRepeater<ImportDocumentModel> _virtualNavigator;
        private IItemsProvider<ImportDocumentModel> _provider;
        private Client.Services.Service _service;
        private ClientManagerService _client;
        /// <summary>
        /// Fixed for the dialog's lifetime and sent in every filter, so the list only shows imports
        /// of this type.
        /// </summary>
        private ImportType _importType;
        #endregion

        #region property

        /// <summary>
        /// Holds the chosen document; there is no multi-row result, so in multiple mode it stays
        /// null after setSelectedRows.
        /// </summary>
        public ImportDocumentModel SelectedItem { get; set; }

        #endregion

        #region construcotr

        public DiscoveryImportMobile(SelectionMode selectionMode, ClientManagerService clientManager,
                    ImportType importType)
        {
            InitializeComponent();
            _client = clientManager;
            _service = new Client.Services.Service(_client);
            _importType=importType;
            DiscoveryInit(selectionMode, _Labels.Labels.DiscoveryImport, WindowsDictionary.Discovery);
            // No start filter is taken, so the first load lists all documents of the import type.
            Filter.Text = "";
            // GetFilter is passed as a callback, so each refresh rebuilds the filter from the
            // current box text.
            _provider = new ImportMobileProvider(_service, GetFilter);
            _virtualNavigator =
                new VirtualRepeater<ImportDocumentModel>(_provider, InitColumnsBinding, 100, (selectionMode == SelectionMode.Multiple));
            MainDockPanel.LastChildFill = true;
            MainDockPanel.Children.Add(_virtualNavigator);

            // Double-click closes the dialog with the picked row, so it is offered only in single
            // mode.
            if (selectionMode == SelectionMode.Single)
            {
                _virtualNavigator.OnMouseDoubleClick += virtualNavigator_OnMouseDoubleClick;
            }

            _virtualNavigator.OnSelectionChanged += virtualNavigator_OnSelectionChanged;
            Filter.PreviewKeyDown += filterPreviewKeyDown;
            Button_Search.Click += btnSearch_Click;

            Closing += discovery_Closing;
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
            // Invoke blocks until the UI thread has read the box, so s is set before the filter is
            // returned, even when the provider calls from another thread.
            Dispatcher.Invoke(new System.Action(() =>
                {
                    if (Filter?.Text.IsNullOrEmpties() == false)
                    {
                        // "ABC12" becomes "abc12"; spaces are kept as typed.
                        s = Filter.Text.ToLower();
                    }
                }
            ));
            // The lowercased search text is sent as the document-code match; an empty box leaves
            // it null, which filters on the import type only.
            return new ImportModelFilter(_importType, false, false) { DocumentCode = s };
        }

        private void InitColumnsBinding(DataGrid gridView)
        {
            MessageDictonaryManager.Instance();

            // Multiple mode adds a 30-pixel checkbox column bound to Selected, kept in
            // SelectorColumn and wired to SelectorHandler.
            if (SelectionMode == SelectionMode.Multiple)
            {
                SelectorColumn = new DataGridCheckBoxColumnCustom("Selected", "",
                    new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView,
                    SelectorHandler);
                gridView.Columns.Add(SelectorColumn);
            }
            // Four star columns of weight 1 share the width equally, a quarter each; the import
            // date is shown with the YearMonthDayHourMinutSec format.
            gridView.Columns.Add(new DataGridColumnTxt("DateImport", _Labels.Labels.Date,
                new DataGridLength(1, DataGridLengthUnitType.Star),stringFormat:LR_StringFormat.YearMonthDayHourMinutSec));
            gridView.Columns.Add(new DataGridColumnTxt("DocumentNumber", _Labels.Labels.Code,
                new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("RowNumber", _Labels.Labels.TotalRow,
                new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("CreatedBy", _Labels.Labels.CreateBy,
                new DataGridLength(1, DataGridLengthUnitType.Star)));
        }

        private void virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectedItem = null;
            var grid = sender as DataGrid;
            if (grid != null)
            {
                var entity = grid.SelectedItem as ImportDocumentModel;
                if (entity != null)
                {
                    SelectedItem = entity;
                    // The close is queued at Input priority so the double-click handler returns
                    // before the window shuts, with DialogResult true marking a confirmed pick.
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

        private void virtualNavigator_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared first so moving to no row or to a non-document item leaves nothing selected.
            SelectedItem = null;
            var grid = sender as DataGrid;
            if (grid != null)
            {
                var entity = grid.SelectedItem as ImportDocumentModel;
                if (entity != null)
                {
                    SelectedItem = entity;
                }
            }
        }

        private void filterPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return refreshes like the search button and is marked handled so it goes no further.
            if (e.Key == Key.Return)
            {
                _virtualNavigator.Refresh();
                e.Handled = true;
            }
        }

        private void discovery_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Only an explicit false clears the choice; a null DialogResult leaves
                // SelectedItem as it was.
                if (DialogResult == false)
                {
                    SelectedItem = null;
                }
            }
            catch (Exception e2)
            {
                // Errors are logged and the dialog is treated as cancelled.
                Logger.Error(e2);
                DialogResult = false;
            }
        }

        protected override void setSelectedRows()
        {
            // Reset first, then the first selected row is taken in single mode; multiple mode sets
            // nothing.
            SelectedItem = null;
            var rows = _virtualNavigator.GetSelectedRow();
            if (rows != null)
            {
                if (SelectionMode == SelectionMode.Single)
                {
                    SelectedItem = rows?.Cast<ImportDocumentModel>().First();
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
