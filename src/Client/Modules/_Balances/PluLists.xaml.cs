/*
 * Shows one balance's PLU list in an editable grid and lets the user save it, export chosen fields
 * to Excel or open a report. The header tab is hidden and only the detail grid is drawn, once the
 * page has loaded. The `_pluList` array is shared by every action: it is the grid's source, it is
 * replaced by the grid contents on save, it is read by export and reports, and it is cleared on
 * dispose. Saving closes the page only when the service call succeeds; otherwise an error popup
 * appears and the page stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Common;
using Common.Enum;
using Common.Model;
using Common.BindingConverter;
using VisualApplicationFramework;
using _Labels = NerpLabels._Labels;
using NerpLabels._Labels;
using System.Linq;
using Common.Helper;
using Common.GlobalProperties;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Microsoft.Reporting.WinForms;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;
using Client.Services;
using Common.Model.Internal;
using Common.StringFormat;

namespace Client.Modules._Balances
{
    public partial class PluLists : PageAncestralHeaderDetail
    {
        Service _service;
        PluModel[] _pluList;
        System.Windows.Controls.TabItem _tabPluList;
        System.Windows.Controls.DataGrid _dtgPluList;
        CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// Supplies the ID and price group passed on save, and the balance value written into the
        /// report filter text.
        /// </summary>
        BalanceModel _balance;
        System.Windows.Controls.Button _btnReports;

        /// <summary>
        /// Only stores references here; the grid is built later, in AfterLoad, through
        /// DrawingDetail.
        /// </summary>
        public PluLists(String name, PluModel[] pluList, BalanceModel balance
            , String title, System.Drawing.Bitmap logo, CR_ClientManagerService.ClientManagerService client, Service service) : base(title, logo, name)
        {
            InitializeComponent();
            _pluList = pluList;
            _balance = balance;
            _client = client;
            _service = service;
            Topmost = false;
        }

        /// <summary>
        /// Adds the Save, Export and Reports buttons to the toolbar panel and wires each one to its
        /// click handler.
        /// </summary>
        protected override void CreateButton(System.Windows.Controls.WrapPanel wrapPanel)
        {
            _btnSave = CiD.AddButton(wrapPanel, Labels.Save, Labels.Save_Img);
            _btnSave.Click += save_Click;

            _btnReport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img);
            _btnReport.Click += export_Click;

            _btnReports = CiD.AddButton(wrapPanel, Labels.Reports, Labels.Report_Img);
            _btnReports.Click += btnReports_Click;
        }

        /// <summary>
        /// The detail grid is drawn after the base load runs, and the header tab is collapsed
        /// because DrawingHeader adds nothing to it.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            _tabHeader.Visibility = System.Windows.Visibility.Collapsed;
            DrawingDetail();
        }

        /// <summary>
        /// Left empty on purpose: this page has no header fields.
        /// </summary>
        protected override void DrawingHeader()
        {
        }

        /// <summary>
        /// Builds the single PLU tab with seven columns and binds it to the array passed to the
        /// constructor.
        /// </summary>
        protected override void DrawingDetail()
        {
            _tabPluList = CiD.AddTabItem(_tabDetail, Labels.PluList) ;
            _dtgPluList = CiD.AddDataGrid(_tabPluList);
            // The PluType enum becomes Display/Value pairs for the combo box column, and the
            // converter maps the stored enum value to its entry.
            var sourcePluType = CiD.GetSourceEnum(typeof(Common.Enum.PluType));
            DataGridComboBoxColumnCustom pluTypeComlumn = new DataGridComboBoxColumnCustom("PluType", Labels.Type, sourcePluType
                                                            , "Display", "Value"
                                                            , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                            , false, new BindConvKeyValueCmb(typeof(PluType)));
            _dtgPluList.Columns.Add(pluTypeComlumn);
            _dtgPluList.Columns.Add(new DataGridTextColumnCustom("PLU", Labels.Plu, new DataGridLength(2, DataGridLengthUnitType.Star)));
            _dtgPluList.Columns.Add(new DataGridTextColumnCustom("Family", Labels.Family, new DataGridLength(2, DataGridLengthUnitType.Star)));
            _dtgPluList.Columns.Add(new DataGridTextColumnCustom("ItemCode", Labels.ItemCode, new DataGridLength(2, DataGridLengthUnitType.Star)));
            _dtgPluList.Columns.Add(new DataGridTextColumnCustom("ItemDescription", Labels.Description, new DataGridLength(2, DataGridLengthUnitType.Star)));
            _dtgPluList.Columns.Add(new DataGridCheckBoxColumnCustom("VariablePrice", Labels.VariablePrice, new DataGridLength(2, DataGridLengthUnitType.Star),false,false,_dtgPluList));
            // Price is shown in currency format and is written back to the model only when the
            // cell loses focus.
            _dtgPluList.Columns.Add(new DataGridTextColumnCustom("Price", Labels.Price, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, false, System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.LostFocus));

            // The grid edits the PluModel objects held in `_pluList` directly, so saving, export
            // and reports all see in-place edits.
            _dtgPluList.ItemsSource = _pluList;
            _tabPluList.IsSelected = true;
            _dtgPluList.RowEditEnding += _dtgPluList_RowEditEnding;
        }

        /// <summary>
        /// Persists rather than only checks: it rebuilds `_pluList` from the grid rows and returns
        /// the service result, and any exception is logged and reported as false.
        /// </summary>
        public Boolean Validate()
        {
            try
            {
                _pluList = (_dtgPluList.ItemsSource.Cast<PluModel>()).ToArray();
                return _service.AddOrUpdatePluList(_balance.ID,_balance.PriceGroupId ,_pluList);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }

        }

        /// <summary>
        /// Stamps the edited row with the current user and local time, so the service receives who
        /// last changed each PLU.
        /// </summary>
        private void _dtgPluList_RowEditEnding(object sender, System.Windows.Controls.DataGridRowEditEndingEventArgs e)
        {
            PluModel pluModel = e.Row.Item as PluModel;
            if (pluModel != null)
            {
                pluModel.UpdateBy = GlobalProperty.Instance().User;
                pluModel.UpdateDate = DateTime.Now;
            }
        }

        /// <summary>
        /// The user moves fields from the left list, which holds every field of PluModel that the
        /// helper collects, to the right list. Only the fields in the right list are exported, and
        /// only if the popup is closed with Yes.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            List<PluModel> listCollected = _pluList.ToList();
            List<KeyString> keyStringInput = new List<KeyString>();
            ExportToExcelHelper.ListDescriptorTrue(keyStringInput, typeof(PluModel));
            List<KeyString> keyStringOutput = new List<KeyString>();
            var dl = new DoubleList<KeyString>(constrLine, keyStringInput, keyStringOutput, Labels.DoubleListLeft, Labels.DoubleListRight);
            PopUp popup = new PopUp(TypePopUp.yesno, _Labels.Labels.SelectField, this);
            popup.ControlWrapPanel.Children.Add(dl);
            popup.ShowEx();
            if (popup.DialogResult != true) return;
            ExportToExcelHelper.ExportToExcel<PluModel>(keyStringOutput, _Labels.Labels.PluList, listCollected);
        }

        /// <summary>
        /// Builds each entry of the two-list picker as a label showing the field's display text.
        /// </summary>
        private ListViewItemExtended<KeyString> constrLine(KeyString keyString)
        {
            return new ListViewItemExtended<KeyString>(null, keyString)
            {
                Content=CiD.AddLabel(null, keyString.Value)
            };
        }

        /// <summary>
        /// Closes the page only after a successful save.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            if (!save()) return;
            base.Close();
        }

        /// <summary>
        /// On failure the popup has no owner and the method returns false, so the page stays open
        /// with its edits intact.
        /// </summary>
        private Boolean save()
        {
            if (!Validate())
            {
                new PopUp(TypePopUp.error, _Labels.Labels.ErrorValidation, null).ShowEx();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Report errors are only logged and show no message to the user.
        /// </summary>
        private void btnReports_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReportsLayout reportType = new ReportsLayout();
                List<ReportParameter> reportParameters = new List<ReportParameter>();
                List<ReportDataSource> reportDataSources = new List<ReportDataSource>();
                string string_filter = "";

                List<PluReportModel> listPluReportModel = new List<PluReportModel>();

                reportType = ReportsLayout.PluList;

                reportParameters.Add(new ReportParameter("Header", (_Labels.Labels.PluList ?? "")));
                // Builds text of the form "Filter: Date: <short date of today> - Balance:
                // <balance>", using the localized labels and the current culture's short date
                // format.
                string_filter = (_Labels.Labels.Filter + ": "
                                    + (_Labels.Labels.Date) + ": " + DateTime.Now.ToString("d") + " - "
                                    + (_Labels.Labels.Balance + ": " + (_balance.Balance)));
                // Each PLU is wrapped together with its balance, and the rows are ordered by
                // description for the report.
                listPluReportModel = _pluList.Select(s=> new PluReportModel(_balance , s)).OrderBy(o=>o.Description).ToList();
                // The dataset name is the enum member's name, which has to match the dataset
                // defined in the PluList report layout.
                reportDataSources.Add(new ReportDataSource(Datasets.PluReportModel.ToString(), listPluReportModel));
                reportParameters.Add(new ReportParameter("Filter", string_filter));
                ReportForm reportForm = new ReportForm(reportType, reportParameters, reportDataSources.ToArray());
                reportForm.Show();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Drops the reference to the PLU array when the page is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            _pluList = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
