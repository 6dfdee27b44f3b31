/*
 * Shows a single wizard step with one tab that charts confirmed sell invoices over a chosen date
 * range, grouped by day, month or year. Drawing builds the tab, an aggregation combo box and two
 * date pickers, hooks their change events to updateChartSellHistory, and then calls it once for
 * the first chart. Each refresh asks _service for the documents and sums Total, TotalDiscount and
 * _totalMargin into one bucket per period, in date order. It then rebuilds three line series and
 * both axes on a single chart, which it creates on the first refresh only. The navigation
 * overrides return null and Validate returns true, so the step has no neighbours and never blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using Common.Helper.Extention;
using Common.Model;
using NerpLabels._Labels;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_SellCashBarrierDashboard.xaml
    /// </summary>
    public partial class Wizard_SellCashBarrierDashboard : AncestralStepWizard
    {
        /// <summary>
        /// Supplies the sell invoice documents that every chart refresh reads.
        /// </summary>
        readonly Client.Services.Service _service;
        TabControl _tab;
        TabItem _tabSellHistory;
        private CR_ClientManagerService.ClientManagerService _clientManager;
        DatePicker _dtpFromSellHistory, _dtpToSellHistory;
        private ComboBox _cmbAggregate;
        /// <summary>
        /// Stays null until the first successful pass of updateChartSellHistory creates it, and the
        /// same instance is reused after that.
        /// </summary>
        private LiveCharts.Wpf.CartesianChart _cartesianChartSellHistory;
        private DockPanel _dpSellHistory;


        // ---------------------------------------------- <Constructor> --------------------------------------
        #region Constructor

        public Wizard_SellCashBarrierDashboard(string title, CR_ClientManagerService.ClientManagerService clientManager, Client.Services.Service service) : base(null, title, VisualApplicationFramework.Wizard.StepType.Other)
        {
            InitializeComponent();
            _clientManager = clientManager;
            _service = service;
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        #endregion
        // ---------------------------------------------- </Constructor> --------------------------------------


        // ---------------------------------------------- <Methods> -------------------------------------------
        #region Methods

        protected override void Drawing()
        {
            // The tab control becomes the whole content of the step, replacing anything set by
            // InitializeComponent.
            _tab = CiD.AddTabControl(null, TabControlDictionary._Default);
            this.Content = _tab;
            //
            #region Tab SellHistory
            _tabSellHistory = _tab.AddTabItem(Labels.SellHistory);
            // The chart is added to this dock panel later, below the wrap panel that is docked to
            // the top.
            _dpSellHistory = CiD.AddDockPanel(null, DockPanelDictionary._Default, false);
            _tabSellHistory.Content = _dpSellHistory;
            WrapPanel wpSellHistory = _dpSellHistory.AddWrapPanel();
            DockPanel.SetDock(wpSellHistory, Dock.Top);
            DateTime dateNow = DateTime.Today;
            //
            this._cmbAggregate = CiD.AddComboBox(wpSellHistory, Labels.Aggregate, LabelDictionary._Default, ComboboxDictionary._Default);
            _cmbAggregate.AddSourceEnum(typeof(StandardHelper.Enum.AggregationType), null);
            // Month is the default grouping. The handler is attached only after this assignment,
            // so setting the value does not start a refresh while the date pickers are still null.
            _cmbAggregate.SelectedValue = (long)StandardHelper.Enum.AggregationType.Month;
            _cmbAggregate.SelectionChanged += _cmbAggregate_SelectionChanged;
            //
            this._dtpFromSellHistory = CiD.AddDatePicker(wpSellHistory, Labels.FromDate, LabelDictionary._Default, DatePickerDictionary._Default);
            // Starts the range on the first day of the month one year back. If today is the 15th
            // of some month, the range begins on the 1st of that same month twelve months earlier.
            _dtpFromSellHistory.SelectedDate = new DateTime(dateNow.AddYears(-1).Year, dateNow.AddYears(-1).Month, 1).Date;
            _dtpFromSellHistory.SelectedDateChanged += _dtpFromSellHistoryChar_SelectedDateChanged;
            this._dtpToSellHistory = CiD.AddDatePicker(wpSellHistory, Labels.ToDate, LabelDictionary._Default, DatePickerDictionary._Default);
            _dtpToSellHistory.SelectedDate = dateNow;
            _dtpToSellHistory.SelectedDateChanged += _dtpToSellHistoryChar_SelectedDateChanged;
            // This first draw runs only once both pickers and the combo box exist. Every later
            // redraw comes from the three change handlers.
            updateChartSellHistory();
            //
            #endregion
        }

        private void _dtpFromSellHistoryChar_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            updateChartSellHistory();
        }

        private void _dtpToSellHistoryChar_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            updateChartSellHistory();
        }

        private void _cmbAggregate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateChartSellHistory();
        }

        /// <summary>
        /// Rebuilds the chart from the current picker and combo values, in three phases: fetch,
        /// aggregate, then draw. It is called on every change, so each run replaces the previous
        /// series and axes rather than adding to them.
        /// </summary>
        private void updateChartSellHistory()
        {
            try
            {
                // Only confirmed sell invoices inside the picker range are fetched. SelectedDate
                // is nullable, so a cleared picker passes null for that bound.
                DocumentsModel[] documents = _service.GetDocuments(new Common.Model.Filter.DocumentsFilter(false, Common.Enum.DocumentType.SellInvoice, false, false) { FromDate = _dtpFromSellHistory.SelectedDate, ToDate = _dtpToSellHistory.SelectedDate, Confirmed = true }).DocumentsModels;
                List<string> lables = new List<string>();
                double[] totalSell = new double[] { };
                double[] totalDis = new double[] { };
                double[] totalRevenue = new double[] { };
                // The combo value goes through int and then the enum. If either conversion gives
                // null, GetValueOrDefault falls back to the enum's default value. A value that
                // matches none of the cases leaves all three arrays empty, and the chart is drawn
                // with no points.
                switch (_cmbAggregate.SelectedValue.ToIntOrNull().ToEnumOrNull<StandardHelper.Enum.AggregationType>().GetValueOrDefault())
                {
                    case StandardHelper.Enum.AggregationType.Day:
                        {
                            var totals = new Dictionary<DateTime, double>();
                            var totalDics = new Dictionary<DateTime, double>();
                            var totalRevenues = new Dictionary<DateTime, double>();
                            // Sorting by date makes keys, and with them labels, appear in
                            // chronological order. Nothing is ever removed from the dictionaries,
                            // and their Values arrays are read back to line up with the lables
                            // list by position.
                            foreach (DocumentsModel document in documents.OrderBy(o => o.Date))
                            {
                                // Truncating to the calendar day puts every document from the same
                                // day into one bucket, whatever its time.
                                var key = document.Date.Date;
                                // All three dictionaries and the label list gain a key together,
                                // so they always hold the same count of entries.
                                if (!totals.ContainsKey(key))
                                {
                                    totals.Add(key, 0);
                                    totalDics.Add(key, 0);
                                    totalRevenues.Add(key, 0);
                                    lables.Add(key.ToString("d"));
                                }

                                totals[key] += document.Total;
                                totalDics[key] += document.TotalDiscount;
                                // Revenue here is the per-document _totalMargin, summed the same
                                // way as the total and the discount.
                                totalRevenues[key] += document._totalMargin;
                            }

                            totalSell = totals.Values.ToArray();
                            totalDis = totalDics.Values.ToArray();
                            totalRevenue = totalRevenues.Values.ToArray();
                            break;
                        }
                    case StandardHelper.Enum.AggregationType.Month:
                        {
                            var totals = new Dictionary<string, double>();
                            var totalDics = new Dictionary<string, double>();
                            var totalRevenues = new Dictionary<string, double>();
                            foreach (DocumentsModel document in documents.OrderBy(o => o.Date))
                            {
                                // Groups by month with a two-digit month and year. The "/" is
                                // replaced by the current culture's date separator. Because the
                                // input is sorted by date, keys arrive chronologically even where
                                // plain string order would differ, for example across a year
                                // boundary.
                                var key = document.Date.Date.ToString("MM/yy");
                                if (!totals.ContainsKey(key))
                                {
                                    totals.Add(key, 0);
                                    totalDics.Add(key, 0);
                                    totalRevenues.Add(key, 0);
                                    lables.Add(key);
                                }

                                totals[key] += document.Total;
                                totalDics[key] += document.TotalDiscount;
                                totalRevenues[key] += document._totalMargin;
                            }

                            totalSell = totals.Values.ToArray();
                            totalDis = totalDics.Values.ToArray();
                            totalRevenue = totalRevenues.Values.ToArray();
                            break;
                        }
                    case StandardHelper.Enum.AggregationType.Year:
                        {
                            var totals = new Dictionary<string, double>();
                            var totalDics = new Dictionary<string, double>();
                            var totalRevenues = new Dictionary<string, double>();
                            foreach (DocumentsModel document in documents.OrderBy(o => o.Date))
                            {
                                // The four-digit year gives one bucket per calendar year.
                                var key = document.Date.Date.ToString("yyyy");
                                if (!totals.ContainsKey(key))
                                {
                                    totals.Add(key, 0);
                                    totalDics.Add(key, 0);
                                    totalRevenues.Add(key, 0);
                                    lables.Add(key);
                                }

                                totals[key] += document.Total;
                                totalDics[key] += document.TotalDiscount;
                                totalRevenues[key] += document._totalMargin;
                            }

                            totalSell = totals.Values.ToArray();
                            totalDis = totalDics.Values.ToArray();
                            totalRevenue = totalRevenues.Values.ToArray();
                            break;
                        }
                }

                // The series order is total, discount, revenue, and each series uses the same
                // index positions as lables.
                var sc = new LiveCharts.SeriesCollection();
                sc.Add(new LiveCharts.Wpf.LineSeries() { DataLabels = true, Title = Labels.Total, Values = new LiveCharts.ChartValues<double>(totalSell) });
                sc.Add(new LiveCharts.Wpf.LineSeries() { DataLabels = true, Title = Labels.TotalDiscount, Values = new LiveCharts.ChartValues<double>(totalDis) });
                sc.Add(new LiveCharts.Wpf.LineSeries() { DataLabels = true, Title = Labels.TotalRevenue, Values = new LiveCharts.ChartValues<double>(totalRevenue) });
                var series = sc;

                // The Y separator step is a tenth of the larger of the sell and discount maxima,
                // rounded. Revenue is not considered. For a maximum total of 1234 and a maximum
                // discount of 50, 123.4 rounds to a step of 123. DefaultIfEmpty gives 0 for an
                // empty range.
                var step = (int)Math.Floor(Math.Round(Math.Max(totalSell.DefaultIfEmpty().Max(), totalDis.DefaultIfEmpty().Max()) * 0.1d));
                // An empty range or small values give a step of 0. For example, a maximum of 4
                // gives 0.4, which rounds to 0. A zero step is replaced by 5 so the axis still
                // gets separators.
                if (step <= 0)
                {
                    step = 5;
                }

                // The chart is created and added to the dock panel only once, so repeated
                // refreshes do not stack several charts in the panel.
                if (this._cartesianChartSellHistory == null)
                {
                    this._cartesianChartSellHistory = new LiveCharts.Wpf.CartesianChart();
                    CiD.AddChild(this._cartesianChartSellHistory, this._dpSellHistory, false, 0);
                }

                this._cartesianChartSellHistory.Series = series;
                this._cartesianChartSellHistory.LegendLocation = LiveCharts.LegendLocation.Right;
                this._cartesianChartSellHistory.AxisY = new LiveCharts.Wpf.AxesCollection() {
                    new LiveCharts.Wpf.Axis() {
                        // The Y axis is pinned at zero, so negative sums such as a negative margin
                        // fall below the visible area.
                        MinValue = 0,
                        LabelFormatter = this.getLabels,
                        Separator = new LiveCharts.Wpf.Separator() { Step = step, StrokeThickness = 2, Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray) }
                    }
                };
                this._cartesianChartSellHistory.AxisX = new LiveCharts.Wpf.AxesCollection() {
                    new LiveCharts.Wpf.Axis(){
                        // The X labels come straight from lables, tilted slightly so longer day
                        // labels fit.
                        LabelsRotation = -15,
                        Labels = lables,
                        ShowLabels = true,
                        Separator = new LiveCharts.Wpf.Separator() { Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent), StrokeThickness = 0 }
                    }
                };
            }
            catch (Exception eee)
            {
                // Any failure in fetching or drawing is only logged. The chart keeps whatever it
                // showed before, and the handler returns normally.
                Common.Helper.Logger.Error(eee);
            }
        }

        /// <summary>
        /// Formats Y axis values with two decimals, so 1234.5 is shown as "1234.50" with the
        /// current culture's decimal separator.
        /// </summary>
        private string getLabels(double arg)
        {
            return arg.ToString("0.00");
        }

        #endregion
        // ---------------------------------------------- </Methods> --------------------------------------


        // ---------------------------------------------- <Overrided> -------------------------------------------
        #region Override

        public override AncestralStepWizard GetNextStepPage()
        {
            // A null next page marks this as a standalone step.
            return null;
        }

        public override AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }

        public override bool Validate()
        {
            // There is nothing to validate, because the step only displays data.
            return true;
        }
        #endregion
        // ---------------------------------------------- </Overrided> -------------------------------------------
    }
}
