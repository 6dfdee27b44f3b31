/*
 * Collects options for a sales statistics export in an input popup, then fetches the statistics
 * from the service and either writes them to Excel or opens them in a report form. When the
 * statistic type changes, the type's selection handler rebuilds a panel of extra filter controls
 * and stores them in local variables that the code after the popup reads. Lookup lists for those
 * controls load on a background task and are bound on the UI thread. After the popup closes, the
 * handler validates the choices and builds a StatisticsFilter plus a readable filter caption. Any
 * exception shows an export-failed popup and is logged.
 */
using ClientModule.CS_ObjectProviders.Discovery;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Internal;
using Common.Model.View;
using Common.Service.ServiceModel.Documents;
using Microsoft.Reporting.WinForms;
using NerpLabels;
using _Labels = NerpLabels._Labels;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;
using ServiceStack.Text;
using Xceed.Wpf.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using VisualApplicationFramework;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using DataGrid = System.Windows.Controls.DataGrid;
using DatePicker = System.Windows.Controls.DatePicker;
using GroupBox = System.Windows.Controls.GroupBox;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using SelectionMode = System.Windows.Controls.SelectionMode;
using TextBox = System.Windows.Controls.TextBox;

namespace Client.Modules._Documents
{
	public partial class Documents
	{
		private void btnExportStatisticClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// These locals are captured by the selection handler, which assigns them, and read
				// after the popup closes. Each stays null unless a statistic type that creates it
				// was chosen.
				CheckComboBox? cmbDepartment = null;
				CheckComboBox? cmbVat = null;
				CheckComboBox? cmbCash= null;
				CheckComboBox? cmbWarehouses = null;
				ComboBox? cmbSuppliers = null;
				TextBox? txtItems = null;

				var popUp = new PopUp(TypePopUp.input, _Labels.Labels.SelectStatistic, this);

				var cmbExportType = popUp.ControlWrapPanel.AddComboBox(_Labels.Labels.ExportType);

				// Only the Excel and Report branches further down handle the chosen export type;
				// any other value makes the handler do nothing after validation.
				cmbExportType.AddSourceEnum(typeof(ExportType), ExportType.Excel.ToInt(),
					ExportType.Report.ToInt());
				
				var txtStartDate = popUp.ControlWrapPanel.AddDatePicker(_Labels.Labels.FromDate);
				var txtEndDate = popUp.ControlWrapPanel.AddDatePicker(_Labels.Labels.ToDate);
				
				var cmbStatisticType = popUp.ControlWrapPanel.AddComboBox(_Labels.Labels.Statistic);
				cmbStatisticType.AddSourceEnum(typeof(StatisticType));

				// This panel holds the controls that depend on the statistic type, so it is
				// rebuilt each time the type changes.
				var wp = popUp.ControlWrapPanel.AddWrapPanel();

				cmbStatisticType.SelectionChanged += (ss, ee) =>
				{
					// Clearing the panel removes the previous type's controls from view, but the
					// captured variables still reference them until they are reassigned.
					wp.Children.Clear();
					// A null or unrecognised selection skips the switch. Types without a case
					// return through default and leave the panel empty.
					if (cmbStatisticType.SelectedValue.ToIntOrNull().ToEnumOrNull<StatisticType>() is { } sType)
						switch (sType)
						{
							default:
								return;
							case StatisticType.Departments:
							case StatisticType.DepartmentsExtended:
								cmbDepartment = wp.AddCheckComboBox(_Labels.Labels.Department);
								cmbWarehouses = wp.AddCheckComboBox(_Labels.Labels.Warehouse);
								// Both lists are fetched off the UI thread so the popup stays
								// responsive. Each list is bound only if it has entries, and the
								// binding goes through Dispatcher.Invoke because WPF controls may
								// only be changed on their owning thread.
								Task.Run(() =>
								{
									var departments =  _service.GetDepartments(new DepartmentFilter("") {All = true});
									var warehouses =  _service.GetWarehouses(new WarehouseFilter() {All = true});
									if (departments != null && departments.Any())
										Dispatcher?.Invoke(() => { cmbDepartment.AddSource(departments, nameof(DepartmentModel.ID), nameof(DepartmentModel.Department)); });
									
									if (warehouses != null && warehouses.Any())
										Dispatcher?.Invoke(() => { cmbWarehouses.AddSource(warehouses, nameof(WarehouseModel.ID), nameof(WarehouseModel.Warehouse)); });
								});
								break;
							case StatisticType.SuppliersExtended:
								// Suppliers use a single-select ComboBox, unlike the other
								// filters. This matches the later check that exactly one supplier
								// is required.
								cmbSuppliers = wp.AddComboBox(_Labels.Labels.Suppliers);
								cmbWarehouses = wp.AddCheckComboBox(_Labels.Labels.Warehouse);
								Task.Run(() =>
								{
									var suppliers =  _service.GetSuppliers(new SuppliersFilter("") {All = true});
									var warehouses =  _service.GetWarehouses(new WarehouseFilter() {All = true});
									if (suppliers != null && suppliers.Any())
										Dispatcher?.Invoke(() => { cmbSuppliers.AddSource(suppliers, nameof(SupplierModel.ID), nameof(SupplierModel.Society)); });
									
									if (warehouses != null && warehouses.Any())
										Dispatcher?.Invoke(() => { cmbWarehouses.AddSource(warehouses, nameof(WarehouseModel.ID), nameof(WarehouseModel.Warehouse)); });
								});
								break;
							case StatisticType.Items:
								txtItems = wp.AddTextBox(_Labels.Labels.ItemCode);
								cmbWarehouses = wp.AddCheckComboBox(_Labels.Labels.Warehouse);
								
								// Pressing F1 in the item-code box opens an item picker instead of
								// requiring codes to be typed.
								txtItems.PreviewKeyDown += (sss, eee) =>
								{
									if (eee.Key == Key.F1)
									{
										// The picker allows multiple selection. Its result is used
										// only when DialogResult is true.
										var discoveryItem = new DiscoveryItem(SelectionMode.Multiple, _client);
										discoveryItem.ShowEx();
										if (discoveryItem is null) return;
										if (discoveryItem.DialogResult != true) return;
										// A multi-selection takes precedence and is joined into
										// the box with ToStringable. The code falls back to
										// SelectedItem only when SelectedItems is null or empty.
										if (discoveryItem.SelectedItems != null && discoveryItem.SelectedItems.Any())
											txtItems.Text = discoveryItem.SelectedItems.Select(s => s.ItemCode).ToStringable();
										else if (discoveryItem.SelectedItem != null)
											txtItems.Text = discoveryItem.SelectedItem.ItemCode;
									}
								};
								
								Task.Run(() =>
								{
									var warehouses =  _service.GetWarehouses(new WarehouseFilter() {All = true});
									
									if (warehouses != null && warehouses.Any())
										Dispatcher?.Invoke(() => { cmbWarehouses.AddSource(warehouses, nameof(WarehouseModel.ID), nameof(WarehouseModel.Warehouse)); });
								});
								break;
							case StatisticType.Vat:
								cmbVat = wp.AddCheckComboBox(_Labels.Labels.Vat);
								cmbWarehouses = wp.AddCheckComboBox(_Labels.Labels.Warehouse);
								Task.Run(() =>
								{
									var vats =  _service.GetVats(new VatFilter("") {All = true});
									var warehouses =  _service.GetWarehouses(new WarehouseFilter() {All = true});
									if (vats != null && vats.Any())
										Dispatcher?.Invoke(() => { cmbVat.AddSource(vats, nameof(VatModel.ID), nameof(VatModel.VatCode)); });
									
									if (warehouses != null && warehouses.Any())
										Dispatcher?.Invoke(() => { cmbWarehouses.AddSource(warehouses, nameof(WarehouseModel.ID), nameof(WarehouseModel.Warehouse)); });
								});
								break;
							case StatisticType.CashExtended:
								cmbCash = wp.AddCheckComboBox(_Labels.Labels.CashBarrier);
								cmbWarehouses = wp.AddCheckComboBox(_Labels.Labels.Warehouse);
								Task.Run(() =>
								{
									// The cash list comes from the CashBarrierModels property of
									// the service result, so a null result or property gives null
									// and nothing is bound.
									var cashes = _service.GetCashBarriers(new CashBarrierFilter() {All = true})
										?.CashBarrierModels;
									var warehouses =  _service.GetWarehouses(new WarehouseFilter() {All = true});
									if (cashes != null && cashes.Any())
										Dispatcher?.Invoke(() => { cmbCash.AddSource(cashes, nameof(CashBarrierModel.ID), nameof(CashBarrierModel.CashName)); });

									if (warehouses != null && warehouses.Any())
										Dispatcher?.Invoke(() => { cmbWarehouses.AddSource(warehouses, nameof(WarehouseModel.ID), nameof(WarehouseModel.Warehouse)); });
								});
								break;
						}
				};
				// Everything below reads the controls' state after ShowEx returns.
				popUp.ShowEx();

				// Both the export type and the statistic type are required. A missing one shows a
				// required-field popup and returns before any service call.
				if (cmbExportType.SelectedValue == null)
				{
					var p = new PopUp(TypePopUp.required, _Labels.Labels.ExportTypeNull, this);
					p.ShowEx();
					return;
				}
				
				if (cmbStatisticType.SelectedValue == null)
				{
					var p = new PopUp(TypePopUp.required, _Labels.Labels.StatisticIsNull, this);
					p.ShowEx();
					return;
				}
				
				// The caption starts with the date range. A missing date leaves its slot empty
				// because of the null-conditional ToString. Each filter branch below appends its
				// own part.
				var filter =
					$"{_Labels.Labels.Filter}: {_Labels.Labels.FromDate}: {txtStartDate.SelectedDate?.ToString("d")} - {_Labels.Labels.ToDate}: {txtEndDate.SelectedDate?.ToString("d")}";
				StatisticsFilter f = new StatisticsFilter();
				
				// Each case copies the chosen IDs into the StatisticsFilter and appends the
				// matching names to the caption. Unselected controls add nothing, so the filter
				// stays unrestricted for that field.
				if (cmbStatisticType.SelectedValue.ToIntOrNull().ToEnumOrNull<StatisticType>() is
					{ } type)
					switch (type)
					{
						case StatisticType.Departments:
						case StatisticType.DepartmentsExtended:
							// The count check treats a null SelectedItems the same as an empty
							// one. The cast assumes the warehouse items are the WarehouseModel
							// objects bound earlier.
							if (cmbWarehouses != null && (cmbWarehouses.SelectedItems?.Count ?? 0) > 0)
							{
								var departments = cmbWarehouses.SelectedItems.Cast<WarehouseModel>().ToArray();
								f.Warehouses = departments.Select(s => s.ID).ToArray();
								filter +=
									$" {_Labels.Labels.Warehouses}: {departments.Select(s => s.Warehouse).ToStringable()}";
							}
							
							if (cmbDepartment != null && (cmbDepartment.SelectedItems?.Count ?? 0) > 0)
							{
								var departments = cmbDepartment.SelectedItems.Cast<DepartmentModel>().ToArray();
								f.Departments = departments.Select(s => s.ID).ToArray();
								filter +=
									$" {_Labels.Labels.Department}: {departments.Select(s => s.Department).ToStringable()}";
							}
							
							break;
						case StatisticType.SuppliersExtended:
							if (cmbWarehouses != null && (cmbWarehouses.SelectedItems?.Count ?? 0) > 0)
							{
								var departments = cmbWarehouses.SelectedItems.Cast<WarehouseModel>().ToArray();
								f.Warehouses = departments.Select(s => s.ID).ToArray();
								filter +=
									$" {_Labels.Labels.Warehouses}: {departments.Select(s => s.Warehouse).ToStringable()}";
							}
							
							// For this type a supplier is mandatory. Without one, a required popup
							// is shown and the method returns before querying.
							if (cmbSuppliers != null && cmbSuppliers.SelectedItem != null)
							{
								var supplier = cmbSuppliers.SelectedItem as SupplierModel;
								// Both the supplier ID and its Society name go into the filter.
								f.SupplierId = supplier.ID;
								f.Supplier = supplier.Society;
								filter +=
									$" {_Labels.Labels.Supplier}: {supplier.Society}";
							}
							else
							{
								var p = new PopUp(TypePopUp.required, _Labels.Labels.IsNecessarySelectedOneSupplier, this);
								p.ShowEx();
								return;
							}
							
							break;
						case StatisticType.Items:
							if (cmbWarehouses != null && (cmbWarehouses.SelectedItems?.Count ?? 0) > 0)
							{
								var departments = cmbWarehouses.SelectedItems.Cast<WarehouseModel>().ToArray();
								f.Warehouses = departments.Select(s => s.ID).ToArray();
								filter +=
									$" {_Labels.Labels.Warehouses}: {departments.Select(s => s.Warehouse).ToStringable()}";
							}
							
							// The text, whether typed or filled by the F1 picker, becomes the
							// Items array through ToArrayable.
							if (!txtItems.Text.IsNullOrEmpties())
							{
								f.Items = txtItems.Text.ToArrayable();
								filter +=
									$" {_Labels.Labels.ItemCode}: {txtItems.Text}";
							}
							
							break;
						case StatisticType.Vat:
							if (cmbWarehouses != null && (cmbWarehouses.SelectedItems?.Count ?? 0) > 0)
							{
								var departments = cmbWarehouses.SelectedItems.Cast<WarehouseModel>().ToArray();
								f.Warehouses = departments.Select(s => s.ID).ToArray();
								filter +=
									$" {_Labels.Labels.Warehouses}: {departments.Select(s => s.Warehouse).ToStringable()}";
							}
							
							if (cmbVat != null && (cmbVat.SelectedItems?.Count ?? 0) > 0)
							{
								var departments = cmbVat.SelectedItems.Cast<VatModel>().ToArray();
								f.Vats = departments.Select(s => s.ID).ToArray();
								filter +=
									$" {_Labels.Labels.Vat}: {departments.Select(s => s.VatCode).ToStringable()}";
							}

							break;
						case StatisticType.CashExtended:
							if (cmbWarehouses != null && (cmbWarehouses.SelectedItems?.Count ?? 0) > 0)
							{
								var departments = cmbWarehouses.SelectedItems.Cast<WarehouseModel>().ToArray();
								f.Warehouses = departments.Select(s => s.ID).ToArray();
								filter +=
									$" {_Labels.Labels.Warehouses}: {departments.Select(s => s.Warehouse).ToStringable()}";
							}
							
							if (cmbCash != null && (cmbCash.SelectedItems?.Count ?? 0) > 0)
							{
								var departments = cmbCash.SelectedItems.Cast<CashBarrierModel>().ToArray();
								f.Cashes = departments.Select(s => s.ID).ToArray();
								filter +=
									$" {_Labels.Labels.Cash}: {departments.Select(s => s.CashName).ToStringable()}";
							}

							break;
					}

				// The end date is moved to the last second of its day, so the whole selected day
				// is included. For example, a date picked as midnight becomes 23:59:59 on that
				// same day. A null end date stays null. The statistic type is converted again with
				// ToInt and ToEnum here, after validation confirmed it is not null.
				var res = _service.GetStatistics(cmbStatisticType.SelectedValue.ToInt().ToEnum<StatisticType>(),
				
					txtStartDate.SelectedDate, txtEndDate.SelectedDate?.AddDays(1).AddSeconds(-1), f);

				// In the Excel path, ListDescriptorTrue fills the column descriptions from the row
				// type. ExportToExcel then writes the models cast to that same type. If the
				// service returns other model types, Cast throws, and the outer catch reports the
				// failure.
				if (cmbExportType.SelectedValue.ToInt().ToEnum<ExportType>() == ExportType.Excel)
				{
					List<KeyString> exportDescriptions = new List<KeyString>();

					switch (cmbStatisticType.SelectedValue.ToInt().ToEnum<StatisticType>())
					{
						case StatisticType.Items:
							ExportToExcelHelper.ListDescriptorTrue(exportDescriptions,
								typeof(StatisticsItems));
							ExportToExcelHelper.ExportToExcel(exportDescriptions, _Labels.Labels.SellCashBarrier,
								res.Models.Cast<StatisticsItems>().ToList());
							break;
						case StatisticType.Departments:
							ExportToExcelHelper.ListDescriptorTrue(exportDescriptions,
								typeof(StatisticsDepartments));
							ExportToExcelHelper.ExportToExcel(exportDescriptions, _Labels.Labels.SellCashBarrier,
								res.Models.Cast<StatisticsDepartments>().ToList());
							break;
						case StatisticType.DepartmentsExtended:
							ExportToExcelHelper.ListDescriptorTrue(exportDescriptions,
								typeof(StatisticsDepartmentsExtended));
							ExportToExcelHelper.ExportToExcel(exportDescriptions, _Labels.Labels.SellCashBarrier,
								res.Models.Cast<StatisticsDepartmentsExtended>().ToList());
							break;
						case StatisticType.SuppliersExtended:
							ExportToExcelHelper.ListDescriptorTrue(exportDescriptions,
								typeof(StatisticsSuppliersExtended));
							ExportToExcelHelper.ExportToExcel(exportDescriptions, _Labels.Labels.SellCashBarrier,
								res.Models.Cast<StatisticsSuppliersExtended>().ToList());
							break;
						case StatisticType.CashExtended:
							ExportToExcelHelper.ListDescriptorTrue(exportDescriptions,
								typeof(StatisticsCash));
							ExportToExcelHelper.ExportToExcel(exportDescriptions, _Labels.Labels.SellCashBarrier,
								res.Models.Cast<StatisticsCash>().ToList());
							break;
						case StatisticType.Vat:
							ExportToExcelHelper.ListDescriptorTrue(exportDescriptions,
								typeof(StatisticsVat));
							ExportToExcelHelper.ExportToExcel(exportDescriptions, _Labels.Labels.SellCashBarrier,
								res.Models.Cast<StatisticsVat>().ToList());
							break;
					}
					// The completion popup appears after the switch, whichever case ran.
					var p = new PopUp(TypePopUp.general,
						_Labels.Labels.ExportCompleted, this);
					p.ShowEx();
				}

				else if (cmbExportType.SelectedValue.ToInt().ToEnum<ExportType>() == ExportType.Report)
				{
					// ReportForm is only the starting layout. Each case replaces it with its own
					// layout, header and data source.
					ReportsLayout l = ReportsLayout.ReportForm;
					var prm = new List<ReportParameter>();
					// In every case, the data source is registered under the StatisticsItems
					// dataset name, with only the row model type differing.
					var dr = new List<ReportDataSource>();
					
					
					switch (cmbStatisticType.SelectedValue.ToInt().ToEnum<StatisticType>())
					{
						case StatisticType.Items:
							var items = new List<StatisticsItemsReportModel>();
							l = ReportsLayout.StatisticsItems;
							// The Header parameter combines the Statistic label with the label for
							// the chosen type.
							prm.Add(new ReportParameter("Header",$"{_Labels.Labels.Statistic} {_Labels.Labels.Items}"));

							// Each row is wrapped in its report model. The as cast passes null to
							// the constructor when a row is not of the expected type.
							foreach (var o in res.Models)
							{
								items.Add(new StatisticsItemsReportModel(o as StatisticsItems));
							}
							dr.Add(new ReportDataSource(Datasets.StatisticsItems.ToString(), items));
							break;
						case StatisticType.Departments:
							var departments = new List<StatisticsDepartmentsReportModel>();
							l = ReportsLayout.StatisticsDepartments;
							prm.Add(new ReportParameter("Header",$"{_Labels.Labels.Statistic} {_Labels.Labels.Department}"));

							foreach (var o in res.Models)
							{
								departments.Add(new StatisticsDepartmentsReportModel(o as StatisticsDepartments));
							}
							dr.Add(new ReportDataSource(Datasets.StatisticsItems.ToString(), departments));
							break;
						case StatisticType.DepartmentsExtended:
							var departmentsExtended = new List<StatisticsDepartmentsExtendedReportModel>();
							l = ReportsLayout.StatisticsDepartmentsExtended;
							prm.Add(new ReportParameter("Header",$"{_Labels.Labels.Statistic} {_Labels.Labels.DepartmentExtended}"));

							foreach (var o in res.Models)
							{
								departmentsExtended.Add(new StatisticsDepartmentsExtendedReportModel(o as StatisticsDepartmentsExtended));
							}
							dr.Add(new ReportDataSource(Datasets.StatisticsItems.ToString(), departmentsExtended));
							break;
						case StatisticType.SuppliersExtended:
							var suppliersExtended = new List<StatisticsSuppliersExtendedReportModel>();
							l = ReportsLayout.StatisticsSuppliersExtended;
							prm.Add(new ReportParameter("Header",$"{_Labels.Labels.Statistic} {_Labels.Labels.SuppliersExtended}"));

							foreach (var o in res.Models)
							{
								suppliersExtended.Add(new StatisticsSuppliersExtendedReportModel(o as StatisticsSuppliersExtended));
							}
							dr.Add(new ReportDataSource(Datasets.StatisticsItems.ToString(), suppliersExtended));
							break;
						case StatisticType.CashExtended:
							var cashes = new List<StatisticsCashReportModel>();
							l = ReportsLayout.StatisticsCash;
							prm.Add(new ReportParameter("Header",$"{_Labels.Labels.Statistic} {_Labels.Labels.CashBarrier}"));

							foreach (var o in res.Models)
							{
								cashes.Add(new StatisticsCashReportModel(o as StatisticsCash));
							}
							dr.Add(new ReportDataSource(Datasets.StatisticsItems.ToString(), cashes));
							break;
						case StatisticType.Vat:
							var vats = new List<StatisticsVatReportModel>();
							l = ReportsLayout.StatisticsVat;
							prm.Add(new ReportParameter("Header",$"{_Labels.Labels.Statistic} {_Labels.Labels.Vat}"));

							foreach (var o in res.Models)
							{
								vats.Add(new StatisticsVatReportModel(o as StatisticsVat));
							}
							dr.Add(new ReportDataSource(Datasets.StatisticsItems.ToString(), vats));
							break;
					}
					// Filter is added after the switch, so every report receives both Header and
					// the caption built earlier.
					prm.Add(new ReportParameter("Filter", filter));

					// The report window is opened with Show, so the handler returns while it stays
					// open.
					var report = new ReportForm(l, prm, dr.ToArray());
					report.Show();
				}
			}
			catch (Exception exception)
			{
				// Any failure, from validation popups through service calls to export, ends here.
				// The user sees the export-failed popup and the exception is logged.
				var p = new PopUp(TypePopUp.error, _Labels.Labels.ExportFailed, this);
				p.ShowEx();
				Logger.Error(exception);
			}
		}
	}
}
