/*
 * Builds a WPF page for running advanced sell, buy or movement statistics. The constructor lays
 * out the button bar and a General tab of filter controls. AfterLoad then fetches server config,
 * price groups, warehouses, suppliers and customers through the service, fills the lists and
 * applies defaults; setDefaultValue relies on that loaded data, and the Clear button runs it
 * again. Changing the grouping loads its element list on a background task. The Report button
 * turns the control values into an AdvancedStatisticsFilter, asks the service for results and, on
 * success, opens a ReportForm whose layout and dataset follow the statistic type and whether
 * compare dates are set.
 */
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using NerpLabels;
using _Labels = NerpLabels._Labels;
using ReportManager;
using ReportManager.Enum;
using StandardHelper.Models.Filter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using static VisualApplicationFramework.PopUp;
using static VisualApplicationFramework.WindowsDictionary;

namespace Client.Modules._AdvancedStatistic
{
    /// <summary>
    /// Logica di interazione per AdvancedStatistic.xaml
    /// </summary>
    public partial class AdvancedStatistic : PageAncestral
    {

        private TabControl _tab;
        private TabItem _tabGeneral;
        private Button _btnClear;
        private Button _btnReport;
        private Button _btnClose;

        //Statistic type
        private ComboBox _cmbStatisticType;

        //Grouping
        private ComboBox _cmbGrouping;

        //TemporaryGrouping
        private ComboBox _cmbTemporaryGrouping;

        //CostType
        private ComboBox _cmbCostType;

        //LevelStock
        private ComboBox _cmbLevelStock;

        //PriceGroup
        private ComboBox _cmbPriceGroups;

        //GroupingIDs
        private Xceed.Wpf.Toolkit.CheckComboBox _cmbChkGroupingIDs;

        //Warehouses
        private Xceed.Wpf.Toolkit.CheckComboBox _cmbChkWarehouses;

        //Customers
        private Xceed.Wpf.Toolkit.CheckComboBox _cmbChkCustomers;

        //Suppliers
        private Xceed.Wpf.Toolkit.CheckComboBox _cmbChkSuppliers;

        //From Date
        private DatePicker _dtpFrom;

        //To Date
        private DatePicker _dtpTo;

        //From Date Compare
        private DatePicker _dtpFromCompare;

        //To Date Compare
        private DatePicker _dtpToCompare;


        private AdvancedStatisticsFilter _advancedStatisticFilter;
        private Services.Service _service;
        /// <summary>
        /// Lists cached by AfterLoad and bound as item sources of the matching combo boxes.
        /// </summary>
        private PriceGroupsModel[] _priceGroups;
        private WarehouseModel[] _warehouses;
        private CustomerModel[] _customers;
        private SupplierModel[] _suppliers;
        /// <summary>
        /// Static, so the config loaded by the last page instance is shared by every instance;
        /// setDefaultValue reads its default price group and default warehouse from it.
        /// </summary>
        private static ServerConfigModel _serverConfigModel;

        /// <summary>
        /// Client handed to the service wrapper in the constructor; all data access on the page
        /// goes through _service.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;

        public AdvancedStatistic(string namePage, CR_ClientManagerService.ClientManagerService client) : base(namePage)
        {
            InitializeComponent();
            _client = client;
            // Every fetch on the page, including the background grouping loads, uses this one
            // service instance.
            _service = new Services.Service(_client);
            _advancedStatisticFilter = new AdvancedStatisticsFilter();
            base.SuperMain(this, _Labels.Labels.AdvancedStatistic, _Labels.Labels.AdvancedStatistic_Img);
            TopBlock.LastChildFill = true;
            DockPanel detailBlock = base.DetailBlock;
            detailBlock.LastChildFill = true;
            // Buttons are created before drawing adds the tab control, so the button scroll view
            // is the docked top child and, with LastChildFill set just above, the tab control
            // takes the remaining space.
            createButton(detailBlock);
            drawing();
        }


        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // The config must be loaded before setDefaultValue runs, because that method
            // dereferences it for the default price group and warehouse.
            _serverConfigModel = _service.GetServerConfig(new ServerConfigFilter());
            _priceGroups = _service.GetPriceGroups(new PriceGroupsFilter() { All = true });
            // Price groups are bound with ID as the value and PriceGroup as the shown text, so
            // SelectedValue holds an ID.
            _cmbPriceGroups.AddSource(_priceGroups, "ID", "PriceGroup");
            _warehouses = _service.GetWarehouses(new WarehouseFilter() { All = true });
            _cmbChkWarehouses.AddSource(_warehouses, "ID", "Warehouse");

            // Suppliers show the Society field as their text, unlike the other lists.
            _suppliers = _service.GetSuppliers(new SuppliersFilter() { All = true });
            _cmbChkSuppliers.AddSource(_suppliers, "ID", "Society");

            _customers = _service.GetCustomers(new CustomersFilter() { All = true });
            _cmbChkCustomers.AddSource(_customers, "ID", "Customer");

            // Defaults are applied last because they select items out of the sources just filled,
            // such as the default warehouse.
            setDefaultValue();
        }

        private void createButton(DockPanel mainObject)
        {
            // The scroll view holds a vertical stack with a wrap panel, so the buttons wrap when
            // the page is narrow.
            ScrollViewer scrollView = mainObject.AddScrollView();
            WrapPanel buttonList = scrollView.AddStackPanel(StackPanelDictionary.Vertical).AddWrapPanel(WrapPanelDictionary.Panel3);
            // Docking the button area to the top leaves the last child of the detail block free to
            // fill the rest.
            DockPanel.SetDock(scrollView, Dock.Top);

            //CLEAR
            _btnClear = buttonList.AddButton(_Labels.Labels.Clear, _Labels.Labels.Clear_Img,
              ButtonDictionary.Big, ImageDictionary.Big, LabelDictionary.BigWithUpperMargin);
            // Clear restores the same defaults applied after loading.
            _btnClear.Click += _btnClear_Click;

            //REPORT
            _btnReport = buttonList.AddButton(_Labels.Labels.Reports, _Labels.Labels.Report_Img,
              ButtonDictionary.Big, ImageDictionary.Big, LabelDictionary.BigWithUpperMargin);
            _btnReport.Click += _btnReport_Click;

            //CLOSE
            _btnClose = buttonList.AddButton(_Labels.Labels.Close, _Labels.Labels.Close_Img,
              ButtonDictionary.Big, ImageDictionary.Big, LabelDictionary.BigWithUpperMargin);
            _btnClose.Click += _btnClose_Click;
        }

        private void drawing()
        {
            // Single tab control for the page; only the General tab is added to it.
            _tab = CiD.AddTabControl(base.DetailBlock);
            drawingGeneralSetting();
        }


        private void drawingGeneralSetting()
        {
            _tabGeneral = CiD.AddTabItem(_tab, _Labels.Labels.General);
            WrapPanel generalWrap = _tabGeneral.AddWrapPanel(WrapPanelDictionary.Horizontal);


            // First group box holds the statistic type, dates, cost, stock, price group and the
            // warehouse, customer and supplier check lists.
            WrapPanel groupingsTab = generalWrap.AddGroupBox(_Labels.Labels.General).AddWrapPanel(WrapPanelDictionary.Vertical);


            //Statistic Type
            _cmbStatisticType = groupingsTab.AddComboBox(_Labels.Labels.Type, LabelDictionary.SmallWithUpperMargin);
            // Combo values come from the enum, so SelectedValue is later converted back with
            // ToIntOrNull and ToEnumOrNull.
            _cmbStatisticType.AddSourceEnum(typeof(AdvancedStatisticsType));

            //From Date
            _dtpFrom = groupingsTab.AddDatePicker(_Labels.Labels.FromDate, LabelDictionary.SmallWithUpperMargin);

            //To Date
            _dtpTo = groupingsTab.AddDatePicker(_Labels.Labels.DateTo, LabelDictionary.SmallWithUpperMargin);

            //Temporary Grouping
            _cmbTemporaryGrouping = groupingsTab.AddComboBox(_Labels.Labels.TemporaryGrouping, LabelDictionary.SmallWithUpperMargin);
            _cmbTemporaryGrouping.AddSourceEnum(typeof(AdvancedStatisticsTemporaryGrouping));

            //From Date Compare
            _dtpFromCompare = groupingsTab.AddDatePicker(_Labels.Labels.FromDateCompare, LabelDictionary.SmallWithUpperMargin);
            // When the compare start gets focus while it is empty and a From date exists, it is
            // prefilled with the same day one year earlier. Setting it raises SelectedDateChanged,
            // so recalcToCompare then fills the compare end.
            _dtpFromCompare.GotFocus += (object sender, RoutedEventArgs e) =>
            {
                try
                {
                    if (_dtpFrom.SelectedDate != null)
                    {

                        if (_dtpFromCompare.SelectedDate == null)
                        {
                            // Only runs when the compare start is still empty, so a date chosen by
                            // the user is never overwritten.
                            _dtpFromCompare.SelectedDate = _dtpFrom.SelectedDate.Value.AddYears(-1);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }

            };

            //To Date Compare
            _dtpToCompare = groupingsTab.AddDatePicker(_Labels.Labels.DateToCompare, LabelDictionary.SmallWithUpperMargin);
            // The compare end is never typed in; recalcToCompare always derives it from the other
            // three dates.
            _dtpToCompare.IsEnabled = false;

            // Keeps the compare period the same length as the main one. The compare end is cleared
            // when the compare start is empty, when either main date is missing, or when To is
            // before From; otherwise it is the compare start plus To minus From.
            EventHandler<SelectionChangedEventArgs> recalcToCompare = (object sender, SelectionChangedEventArgs e) =>
            {
                try
                {
                    // A reversed main range (To before From) gives no valid length, so the compare
                    // end is cleared.
                    if (_dtpFromCompare.SelectedDate != null && _dtpTo.SelectedDate != null && _dtpFrom.SelectedDate != null && _dtpTo.SelectedDate < _dtpFrom.SelectedDate)
                    {
                        _dtpToCompare.SelectedDate = null;
                    }
                    else if (_dtpFromCompare.SelectedDate == null)
                    {
                        _dtpToCompare.SelectedDate = null;
                    }
                    else
                    {
                        if (_dtpTo.SelectedDate != null && _dtpFrom.SelectedDate != null && _dtpTo.SelectedDate >= _dtpFrom.SelectedDate)
                        {
                            // For example, if From to To spans 14 days, the compare end becomes
                            // the compare start plus 14 days; equal From and To give a zero length
                            // and the compare end equals the compare start.
                            var difference = _dtpTo.SelectedDate.Value - _dtpFrom.SelectedDate.Value;
                            _dtpToCompare.SelectedDate = _dtpFromCompare.SelectedDate.Value + difference;
                        }
                        else
                        {
                            _dtpToCompare.SelectedDate = null;
                        }

                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            };
            // Attached to all three source pickers so a change to any of them recomputes the
            // compare end.
            _dtpFromCompare.SelectedDateChanged += recalcToCompare;
            _dtpFrom.SelectedDateChanged += recalcToCompare;
            _dtpTo.SelectedDateChanged += recalcToCompare;

            //Cost
            _cmbCostType = groupingsTab.AddComboBox(_Labels.Labels.Costs, LabelDictionary.SmallWithUpperMargin);
            _cmbCostType.AddSourceEnum(typeof(AdvancedStatisticsCostType));

            //LevelStock
            _cmbLevelStock = groupingsTab.AddComboBox(_Labels.Labels.Stock, LabelDictionary.SmallWithUpperMargin);
            _cmbLevelStock.AddSourceEnum(typeof(AdvancedStatisticsLevelStock));

            //PriceGroups
            _cmbPriceGroups = groupingsTab.AddComboBox(_Labels.Labels.PriceGroups, LabelDictionary.SmallWithUpperMargin);

            //Warehouses
            _cmbChkWarehouses = groupingsTab.AddCheckComboBox(_Labels.Labels.Warehouse, LabelDictionary.SmallWithUpperMargin);

            //Customers
            _cmbChkCustomers = groupingsTab.AddCheckComboBox(_Labels.Labels.Customers, LabelDictionary.SmallWithUpperMargin);

            //Suppliers
            _cmbChkSuppliers = groupingsTab.AddCheckComboBox(_Labels.Labels.Suppliers, LabelDictionary.SmallWithUpperMargin);



            //Grouping
            var mainGroupingsTab = generalWrap.AddGroupBox(_Labels.Labels.Grouping).AddWrapPanel(WrapPanelDictionary.Vertical);

            _cmbGrouping = mainGroupingsTab.AddComboBox(_Labels.Labels.Grouping, LabelDictionary.SmallWithUpperMargin);
            _cmbGrouping.AddSourceEnum(typeof(AdvancedStatisticsGrouping));
            // Each grouping choice reloads the Elements list below it.
            _cmbGrouping.SelectionChanged += _cmbGrouping_SelectionChanged;

            //Grouping ID (Departments, Categories, Vat Codes, Brands etc)
            _cmbChkGroupingIDs = mainGroupingsTab.AddCheckComboBox(_Labels.Labels.Elements, LabelDictionary.SmallWithUpperMargin);
        }

        private void _cmbGrouping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stale elements from the previous grouping are dropped at once, before the new list
            // arrives, so they cannot be checked for the wrong grouping.
            _cmbChkGroupingIDs.ItemsSource = null;
            // The selected value is read here on the UI thread, because WPF controls can only be
            // read on the thread that owns them and the lookup below runs on a pool thread.
            var selected = _cmbGrouping.SelectedValue;
            Task.Run(() =>
            {
                try
                {
                    // If the value does not convert to a grouping, nothing is loaded. A grouping
                    // without a case below, such as None, also leaves the list empty.
                    if (selected.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsGrouping>() is AdvancedStatisticsGrouping grouping)
                    {
                        switch (grouping)
                        {
                            case AdvancedStatisticsGrouping.Department:
                                var departments = _service.GetDepartments(new DepartmentFilter() { All = true });
                                // The fetch runs off the UI thread, and the result is marshalled
                                // back through the Dispatcher to bind it to the control.
                                Dispatcher?.Invoke(() =>
                                {
                                    _cmbChkGroupingIDs.AddSource(departments, "ID", "Department");
                                });
                                break;
                            case AdvancedStatisticsGrouping.Categories:
                                // Categories are requested with the default CategoryType value and
                                // true as the second argument, unlike the other lookups, which use
                                // All = true.
                                var categories = _service.GetItemCategories(new ItemsCategoriesFilter(default(Common.Enum.CategoryType), true));
                                Dispatcher?.Invoke(() =>
                                {
                                    _cmbChkGroupingIDs.AddSource(categories, "ID", "Category");
                                });
                                break;
                            case AdvancedStatisticsGrouping.VatCodes:
                                var vats = _service.GetVats(new VatFilter() { All = true });
                                Dispatcher?.Invoke(() =>
                                {
                                    _cmbChkGroupingIDs.AddSource(vats, "ID", "VatCode");
                                });
                                break;
                            case AdvancedStatisticsGrouping.Brands:
                                // Brands are fetched without a filter.
                                var categoriesBrand = _service.GetBrands();
                                Dispatcher?.Invoke(() =>
                                {
                                    _cmbChkGroupingIDs.AddSource(categoriesBrand, "ID", "Brand");
                                });
                                break;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions thrown inside the task are caught and logged here; otherwise they
                    // would be lost with the unobserved task.
                    Logger.Error(ex);
                }
            });
        }

        private void _btnClear_Click(object sender, RoutedEventArgs e)
        {
            setDefaultValue();
        }
        /// <summary>
        /// Resets every filter control to its start state: the Sell type, the current month up to
        /// today, gross cost, total stock, the server's default price group and warehouse, yearly
        /// temporary grouping, no customers, suppliers or compare dates, and no grouping.
        /// </summary>
        private void setDefaultValue()
        {
            try
            {
                var now = DateTime.Now.Date;
                _cmbStatisticType.SelectedValue = AdvancedStatisticsType.Sell.ToInt();
                // From is the first day of the current month and To is today, so on the 17th the
                // range runs from the 1st to the 17th; on the 1st both dates are the same day.
                _dtpFrom.SelectedDate = new DateTime(now.Year, now.Month, 1);
                _dtpTo.SelectedDate = now;
                //Cost
                _cmbCostType.SelectedValue = AdvancedStatisticsCostType.Gross.ToInt();
                //LevelStock
                _cmbLevelStock.SelectedValue = AdvancedStatisticsLevelStock.Total.ToInt();
                //PriceGroups
                _cmbPriceGroups.SelectedValue = _serverConfigModel.DefaultPriceGroup;

                //TemporaryGrouping
                _cmbTemporaryGrouping.SelectedValue = AdvancedStatisticsTemporaryGrouping.YearlyGrouping.ToInt();
                //Warehouses
                _cmbChkWarehouses.SelectedItems.Clear();
                // The default warehouse is checked by finding the loaded warehouse with the same
                // ID; when the config has no default, the list is left with nothing checked.
                var warID = _serverConfigModel.DefaultWarehouse;
                if (warID != null)
                {
                    _cmbChkWarehouses.SelectedItems.Add(_cmbChkWarehouses.ItemsSource.Cast<WarehouseModel>().Where(w => w.ID == warID).FirstOrDefault());
                }

                //Customers
                _cmbChkCustomers.UnSelectAll();

                //Supplier
                _cmbChkSuppliers.UnSelectAll();

                // Clearing the compare start makes recalcToCompare clear the compare end as well;
                // the next line also clears it directly.
                _dtpFromCompare.SelectedDate = null;
                _dtpToCompare.SelectedDate = null;

                //Grouping
                _cmbGrouping.SelectedValue = AdvancedStatisticsGrouping.None.ToInt();
                //Grouping ID
                _cmbChkGroupingIDs.ItemsSource = null;

            }
            catch (Exception ex)
            {
                // An exception here stops the reset partway, so the controls set before it keep
                // their new values and the rest keep their old ones.
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Builds the filter from the controls, gets the statistics and opens the matching report,
        /// or shows an error popup when the service reports failure.
        /// </summary>
        private void _btnReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enum values left unset or not convertible fall back to the enum default value.
                // Stock level falls back to Total and temporary grouping to NoGrouping. Grouping
                // and warehouse IDs come from the ID of each checked item.
                AdvancedStatisticsFilter filter =
                new AdvancedStatisticsFilter()
                {
                    CostType = _cmbCostType.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsCostType>().GetValueOrDefault(),
                    From = _dtpFrom.SelectedDate.Value,
                    To = _dtpTo.SelectedDate.Value,
                    FromCompare = _dtpFromCompare.SelectedDate,
                    ToCompare = _dtpToCompare.SelectedDate,
                    Grouping = _cmbGrouping.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsGrouping>().GetValueOrDefault(),
                    LevelStock = _cmbLevelStock.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsLevelStock>().GetValueOrDefault(AdvancedStatisticsLevelStock.Total),
                    TemporaryGrouping = _cmbTemporaryGrouping.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsTemporaryGrouping>().GetValueOrDefault(AdvancedStatisticsTemporaryGrouping.NoGrouping),
                    Type = _cmbStatisticType.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsType>().GetValueOrDefault(),
                    PriceGroupID = _cmbPriceGroups.SelectedValue.ToInt(),
                    GroupingIDs = _cmbChkGroupingIDs.SelectedItems.Cast<Models>().Select(s => s.ID).ToArray(),
                    WarehouseIDs = _cmbChkWarehouses.SelectedItems?.Cast<Models>().Select(s => s.ID)?.ToArray(),
                };

                // One service call returns both the success flag and the statistic rows.
                var response = _service.GetAdvanceStatistic(filter);
                // A null response or a Result other than true shows the OperationFailed popup
                // instead of a report.
                if (response?.Result == true)
                {

                    List<Microsoft.Reporting.WinForms.ReportParameter> parameters = new List<Microsoft.Reporting.WinForms.ReportParameter>();

                    // Stays Blank when the statistic type matches none of the cases below; the
                    // report then receives only the filter dataset.
                    ReportsLayout reportType = ReportsLayout.Blank;

                    List<Microsoft.Reporting.WinForms.ReportDataSource> dataSources = new List<Microsoft.Reporting.WinForms.ReportDataSource>();

                    List<ReportManager.ReportModel.ReportModel.AdvanceStatisticFilterReportModel> dataFilter = new List<ReportManager.ReportModel.ReportModel.AdvanceStatisticFilterReportModel>();
                    // One filter row describes the request in the report. It takes the filter, the
                    // checked warehouse names, two empty string arrays, and the shown text of the
                    // price group and element lists.
                    dataFilter.Add(new ReportManager.ReportModel.ReportModel.AdvanceStatisticFilterReportModel(filter, _cmbChkWarehouses.SelectedItems?.Cast<WarehouseModel>()?.Select(s => s.Warehouse)?.ToArray(), new string[0], new string[0], _cmbPriceGroups.Text, _cmbChkGroupingIDs.Text));
                    dataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.AdvanceStatisticReportFilter.ToString(), dataFilter));
                    // The Header report parameter is taken from that single filter row.
                    parameters.Add(new Microsoft.Reporting.WinForms.ReportParameter("Header", dataFilter.FirstOrDefault().Header));


                    // Rows are sorted by TidyBase, so the report lists them in that order.
                    var advStatistic = response.AdvancedStatisticsModels.OrderBy(o => o.TidyBase).ToArray();

                    // Grand total of TotalGrouped across all rows (Sum over nullable values skips
                    // nulls). It is passed to every row model; for example, rows of 30 and 70 give
                    // a total of 100.
                    double total = advStatistic.Sum(s => s.TotalGrouped) ?? 0;

                    // Each type adds its own dataset and picks a plain or compare layout; the
                    // dataset name must match the one the chosen layout expects.
                    switch (filter.Type)
                    {
                        case AdvancedStatisticsType.Sell:
                            List<ReportManager.ReportModel.ReportModel.AdvanceStatisticSellReportModel> reportSell = new List<ReportManager.ReportModel.ReportModel.AdvanceStatisticSellReportModel>();

                            foreach (var s in advStatistic)
                            {
                                // The as cast gives null for a row that is not an
                                // AdvancedStatisticsSellModel, and that null is what reaches the
                                // row model.
                                reportSell.Add(new ReportManager.ReportModel.ReportModel.AdvanceStatisticSellReportModel(s as StandardHelper.Models.Statistics.AdvancedStatisticsSellModel, total));
                            }
                            
                            // The compare layout is used only when both compare dates are set,
                            // which recalcToCompare ensures only for a valid main range.
                            if (filter.FromCompare != null && filter.ToCompare != null)
                            {
                                reportType = ReportsLayout.AdvancedStatisticSellTemporaryCompare;
                            }
                            else
                            {
                                reportType = ReportsLayout.AdvancedStatisticSell;
                            }
                            
                            dataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.AdvanceStatisticReportSell.ToString(), reportSell));

                            break;
                        case AdvancedStatisticsType.Buy:
                            List<ReportManager.ReportModel.ReportModel.AdvancedStatisticBuyReportModel> reportBuy = new List<ReportManager.ReportModel.ReportModel.AdvancedStatisticBuyReportModel>();
                            foreach (var s in advStatistic)
                            {
                                // Same pattern as the sell case, with buy rows and the buy
                                // layouts.
                                reportBuy.Add(new ReportManager.ReportModel.ReportModel.AdvancedStatisticBuyReportModel(s as StandardHelper.Models.Statistics.AdvancedStatisticsBuyModel, total));
                            }
                            if (filter.FromCompare != null && filter.ToCompare != null)
                            {
                                reportType = ReportsLayout.AdvancedStatisticBuyTemporaryCompare;
                            }
                            else
                            {
                                reportType = ReportsLayout.AdvancedStatisticBuy;
                            }

                            dataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.AdvanceStatisticReportBuy.ToString(), reportBuy));
                            break;
                        case AdvancedStatisticsType.Movement:
                            List<ReportManager.ReportModel.ReportModel.AdvancedStatisticMovementReportModel> reporttMovement = new List<ReportManager.ReportModel.ReportModel.AdvancedStatisticMovementReportModel>();
                            foreach (var s in advStatistic)
                            {
                                // Same pattern, with movement rows and the movement layouts.
                                reporttMovement.Add(new ReportManager.ReportModel.ReportModel.AdvancedStatisticMovementReportModel(s as StandardHelper.Models.Statistics.AdvancedStatisticsMovementModel, total));
                            }
                            if (filter.FromCompare != null && filter.ToCompare != null)
                            {
                                reportType = ReportsLayout.AdvancedStatisticMovementTemporaryCompare;
                            }
                            else
                            {
                                reportType = ReportsLayout.AdvancedStatisticMovement;
                            }

                            dataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.AdvanceStatisticReportMovement.ToString(), reporttMovement));
                            break;
                    }

                    // The report gets the chosen layout, the Header parameter and the filter
                    // dataset followed by the type-specific dataset.
                    ReportForm report = new ReportForm(reportType, parameters, dataSources.ToArray());
                    report.Show();
                }
                else
                {
                    new PopUp(TypePopUp.Error, _Labels.Labels.OperationFailed, this).ShowEx();
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the filter or the report, such as an empty date
                // picker, is logged and no report is shown.
                Logger.Error(ex);
            }
        }

        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Close is inherited from PageAncestral; the page holds no subscriptions of its own to
            // release.
            Close();
        }

        /// <summary>
        /// Nothing is released on dispose or finalize; both overrides are empty.
        /// </summary>
        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }
    }
}
