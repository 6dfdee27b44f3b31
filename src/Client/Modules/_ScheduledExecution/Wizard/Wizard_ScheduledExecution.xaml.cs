/*
 * Builds a single-page wizard that edits a scheduled execution model. The general tab binds name,
 * repeat settings, execution time, execution type and the active flag straight to the model.
 * Choosing an execution type redraws a first detail panel with a file path, a folder path or mail
 * fields. For report types, choosing an export report type redraws a second panel with that
 * report's filters. Those filter panels fetch lookup lists from the service on a background task,
 * then switch to the dispatcher to fill the check combo boxes and reselect what the model's
 * SerializedDetail JSON saved. Validate goes the other way: it reads the controls into an
 * AdvancedStatisticsFilter, serializes it back into SerializedDetail, and stamps the user and time
 * before returning the model as the result.
 */
using Client.Services;

using ClientModule.CS_ObjectProviders.Discovery;

using CR_ClientManagerService;

using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.View;

using _Labels = NerpLabels._Labels.Labels;

using ServiceStack.Text;

using StandardHelper;
using StandardHelper.Enum;
using StandardHelper.Models.Filter;

using System;
using System.Linq;

using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;

using static VisualApplicationFramework.CiD;

using Xceed.Wpf.Toolkit;

namespace Client.Modules._ScheduledExecution.Wizard
{
    /// <summary>
    /// Wizard to edit a scheduled execution
    /// </summary>
    public partial class Wizard_ScheduledExecution : AncestralStepWizard
    {
        #region Controls
        /// <summary>
        /// Controls are created in code by the drawing methods, not in XAML. Most are rebuilt on
        /// each redraw, so these fields always point at the most recently drawn instance.
        /// </summary>
        private TextBox _txtName, _txtFile, _txtMailObject, _txtMailTo, _txtMailCC, _txtItems;
        private ComboBox _cmbExecutionType, _cmbRepeatType, _cmbSpecificWeekDay, _cmbExportReportType, _cmbStatisticType, _cmbTemporaryGrouping, _cmbCostType, _cmbLevelStock,
            _cmbPriceGroups, _cmbGrouping, _cmbReportFormat;
        private  CheckBox _chkActive;
        #endregion


        #region Property
        
        /// <summary>
        /// The model being edited. Every binding, every restore of saved filters and Validate read
        /// and write this one instance, which becomes ModelResult on success.
        /// </summary>
        private ScheduledExecutionModel _currModel;

        /// <summary>
        /// Holds the single tab that contains all general and detail controls.
        /// </summary>
        TabItem _tabGeneral;

        /// <summary>
        /// _service supplies the lookup lists for the report filters. _client is only passed to the
        /// item discovery window.
        /// </summary>
        Service _service;
        ClientManagerService _client;

        /// <summary>
        /// _intOffset is recreated by every report-detail drawing method and limited to zero or
        /// below.
        /// </summary>
        IntegerUpDown _intSpecificDay, _intOffset;
        TimeSpanUpDown _tspExecutionTime;

        /// <summary>
        /// _detailPanel holds the controls for the chosen execution type. _detailPanel2 holds the
        /// filters for the chosen export report type and is indented 10 units from the left.
        /// </summary>
        WrapPanel _detailPanel, _detailPanel2;

        /// <summary>
        /// Multi-select lists whose checked items become ID arrays in the serialized filter. Only
        /// the ones drawn for the current report type exist.
        /// </summary>
        CheckComboBox _cmbChkWarehouses, _cmbChkCustomers, _cmbChkSuppliers, _cmbChkGroupingIDs, _cmbChkDepartments, _cmbChkVats, _cmbChkCash;
        
        /// <summary>
        /// Lookup lists cached by the background loads. The grouping handler reuses _customers,
        /// _suppliers and _warehouses instead of fetching them again.
        /// </summary>
        PriceGroupsModel[] _priceGroups;
        WarehouseModel[] _warehouses;
        SupplierModel[] _suppliers;
        CustomerModel[] _customers;
        DepartmentModel[] _departments;
        VatModel[] _vats;
        CashBarrierModel[] _cash;
        #endregion

        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public Wizard_ScheduledExecution(ClientManagerService clientManager, Service service, ScheduledExecutionModel currModel, string title) : base(currModel, title,
            StepType.SnapsToDevice | StepType.Validate | (currModel.ID == 0 ? StepType.Cancel : StepType.Cancel | StepType.Back))
        {
            // The constructor only stores its dependencies. No controls are built here; Drawing
            // creates them and AfterLoad focuses them.
            InitializeComponent();
            _currModel = currModel;
            _service = service;
            _client = clientManager;

        }
        #endregion

        protected override void AfterLoad(object sender, EventArgs e)
        {
            // The base load runs first so the drawn controls and bindings are in place before
            // focus and the change flag are touched.
            base.AfterLoad(sender, e);
            _txtName.Focus();
            // Clears any change flag raised while the controls were being built and bound, so the
            // model starts out unchanged for the user.
            _currModel.IsChanged = false;
        }

        #region Drawing
        /// <summary>
        /// Builds the general tab. The controls for execution type and report type are added later
        /// into the two empty detail panels that are created here.
        /// </summary>
        protected override void Drawing()
        {
            // The tab control is stored in the inherited _tab field and becomes the whole window
            // content.
            _tab = CiD.AddTabControl(id:TabControlDictionary.Main);
            Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, _Labels.General);
            
            WrapPanel panelGeneral = AddWrapPanel(_tabGeneral);
            {
                _txtName = CiD.AddTextBox(panelGeneral, _Labels.Operation);
                AddBinding(_txtName, "Name", TextBox.TextProperty, _currModel);

                _cmbRepeatType = CiD.AddComboBox(panelGeneral, _Labels.RepeatType);
                CiD.AddSourceEnum(_cmbRepeatType, typeof(RepeatType));
                // The enum converter maps between the combo's selected value and the model's enum
                // property in both directions. The other enum combos in this class use the same
                // pattern.
                AddBinding(_cmbRepeatType, "RepeatType", Selector.SelectedValueProperty, _currModel, converter: new Common.BindingConverter.BindConvEnumCmb(typeof(RepeatType)));


                _cmbSpecificWeekDay = CiD.AddComboBox(panelGeneral, _Labels.SpecificWeekDay);
                CiD.AddSourceEnum(_cmbSpecificWeekDay, typeof(SpecificWeekDay));
                AddBinding(_cmbSpecificWeekDay, "SpecificWeekDay", Selector.SelectedValueProperty, _currModel, converter: new Common.BindingConverter.BindConvEnumCmb(typeof(SpecificWeekDay)));


                _intSpecificDay = CiD.AddIntegerUpDownBase(panelGeneral, _Labels.SpecificDay);
                AddBinding(_intSpecificDay, "SpecificDay", IntegerUpDown.ValueProperty, _currModel);

                
                _tspExecutionTime = CiD.AddTimeSpanUpDown(panelGeneral, _Labels.ExecutionTime);
                AddBinding(_tspExecutionTime, "ExecutionTime", TimeSpanUpDown.ValueProperty, _currModel);

                // The execution type combo gets its enum source now, but its binding is added only
                // at the end of this block.
                _cmbExecutionType = CiD.AddComboBox(panelGeneral, _Labels.ExecutionType);
                CiD.AddSourceEnum(_cmbExecutionType, typeof(ExecutionType));

                _chkActive = CiD.AddCheckBox(panelGeneral, _Labels.Active);
                AddBinding(_chkActive, "Active", ToggleButton.IsCheckedProperty, _currModel);

                // Both detail panels start empty and are filled by
                // cmbExecutionType_SelectionChanged and cmbReportType_SelectionChanged.
                _detailPanel = CiD.AddWrapPanel(panelGeneral);

                _detailPanel2 = CiD.AddWrapPanel(panelGeneral);
                _detailPanel2.Margin = new Thickness(10,0,0,0);
                // The handler is attached before the binding below so that the value the binding
                // loads from the model also raises SelectionChanged. That way an existing record
                // opens with its detail panel already drawn.
                _cmbExecutionType.SelectionChanged += cmbExecutionType_SelectionChanged;

                AddBinding(_cmbExecutionType, "ExecutionType", Selector.SelectedValueProperty, _currModel, converter: new Common.BindingConverter.BindConvEnumCmb(typeof(ExecutionType)));

            }
        }

        /// <summary>
        /// Rebuilds the detail area for the newly chosen execution type. Exceptions are logged
        /// rather than thrown, so a failed redraw leaves the panels empty but the wizard open.
        /// </summary>
        private void cmbExecutionType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Both panels are cleared, so switching, for example, from a report type to a
                // batch file also drops the report filters in the second panel.
                _detailPanel?.Children.Clear();
                _detailPanel2?.Children.Clear();

                // Values that match no listed case fall to the default branch and leave both
                // panels empty.
                switch (_cmbExecutionType.SelectedValue.ToIntOrNull().ToEnum<ExecutionType>())
                {
                    case ExecutionType.BatchFile:
                        {
                            drawingBatchFile();
                        }
                        break;
                    case ExecutionType.SqlFile:
                        {
                            drawingFileSql();
                        }
                        break;
                    case ExecutionType.ReportToEmail:
                        {
                            drawingReportToMail();
                        }
                        break;
                    case ExecutionType.ReportToFolder:
                        {
                            drawingReportToFolder();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, 1000);
            }

        }

        /// <summary>
        /// Draws a path text box with a browse button for a batch or command file.
        /// </summary>
        private void drawingBatchFile()
        {
            (TextBox textBox,Button button) = AddTextBoxAndButton(_detailPanel, _Labels.FilePath, _Labels.File_Img);

            _txtFile = textBox;

            // The path is stored in BatchFilePath. The SQL file and report-to-folder layouts reuse
            // the same property for their path.
            AddBinding(_txtFile, "BatchFilePath", TextBox.TextProperty, _currModel);
            button.Click += delegate (object sender,RoutedEventArgs e)
            {
                // The filter string offers .bat, .cmd or any file. An empty or cancelled choice
                // leaves the model as it was.
                var filePath = FileHelper.GetFileName("Bat files (*.bat)|*.bat| Cmd files (*.cmd)|*.cmd| All files (*.*)|*.*");
                if (!filePath.IsNullOrEmpties())
                {
                    // The chosen path is written to the model; DataChanged then shows it in the
                    // text box.
                    _currModel.BatchFilePath = filePath;
                    _currModel.DataChanged();
                }
            };

        }

        /// <summary>
        /// Same layout as drawingBatchFile, with the file dialog limited to .sql files or any file.
        /// </summary>
        private void drawingFileSql()
        {
            (TextBox textBox, Button button) = AddTextBoxAndButton(_detailPanel, _Labels.FilePath, _Labels.File_Img);

            _txtFile = textBox;

            AddBinding(_txtFile, "BatchFilePath", TextBox.TextProperty, _currModel);
            button.Click += delegate (object sender, RoutedEventArgs e)
            {
                var filePath = FileHelper.GetFileName("SQL files (*.sql)|*.sql| All files (*.*)|*.*");
                if (!filePath.IsNullOrEmpties())
                {
                    _currModel.BatchFilePath = filePath;
                    _currModel.DataChanged();
                }
            };
        }

        /// <summary>
        /// Draws mail subject, To and CC fields bound to the model, then the export report type and
        /// format combos that both report execution types share.
        /// </summary>
        private void drawingReportToMail()
        {
            _txtMailObject = CiD.AddTextBox(_detailPanel, _Labels.ObjectMail);
            AddBinding(_txtMailObject, "MailObject", TextBox.TextProperty, _currModel);


            _txtMailTo = CiD.AddTextBox(_detailPanel, _Labels.MailTo);
            AddBinding(_txtMailTo, "MailTo", TextBox.TextProperty, _currModel);

            _txtMailCC = CiD.AddTextBox(_detailPanel, _Labels.MailCC);
            AddBinding(_txtMailCC, "MailCC", TextBox.TextProperty, _currModel);

            _cmbExportReportType = CiD.AddComboBox(_detailPanel, _Labels.ExportReportType);
            CiD.AddSourceEnum(_cmbExportReportType, typeof(ExportReportType));
            // Attached before the binding for the same reason as the execution type combo: the
            // bound value draws the report filters in _detailPanel2 when an existing record opens.
            _cmbExportReportType.SelectionChanged += cmbReportType_SelectionChanged;

            AddBinding(_cmbExportReportType, "ExportReportType", Selector.SelectedValueProperty, _currModel, converter: new Common.BindingConverter.BindConvEnumCmb(typeof(ExportReportType)));

            // The report format combo has no selection handler. Its value lives only in the
            // model's ReportFormat property, not in the serialized filter.
            _cmbReportFormat = CiD.AddComboBox(_detailPanel, _Labels.ReportFormat);
            CiD.AddSourceEnum(_cmbReportFormat, typeof(ReportFormat));
            AddBinding(_cmbReportFormat, "ReportFormat", Selector.SelectedValueProperty, _currModel, converter: new Common.BindingConverter.BindConvEnumCmb(typeof(ReportFormat)));


        }

        /// <summary>
        /// Draws a folder picker whose directory is stored in BatchFilePath, followed by the same
        /// export type and format combos as the mail layout.
        /// </summary>
        private void drawingReportToFolder()
        {
            (TextBox textBox, Button button) = AddTextBoxAndButton(_detailPanel, _Labels.Directory, _Labels.Folder_Img);

            _txtFile = textBox;

            AddBinding(_txtFile, "BatchFilePath", TextBox.TextProperty, _currModel);
            button.Click += delegate (object sender,RoutedEventArgs e)
            {
                // Uses a directory dialog instead of a file dialog. Only a non-empty result
                // replaces the stored path.
                var filePath = FileHelper.GetDirectoryName();
                if (!filePath.IsNullOrEmpties())
                {
                    _currModel.BatchFilePath = filePath;
                }
                // DataChanged runs even when no directory was chosen, so the bound text box is
                // refreshed from the current model value either way.
                _currModel.DataChanged();
            };

            _cmbExportReportType = CiD.AddComboBox(_detailPanel, _Labels.ExportReportType);
            CiD.AddSourceEnum(_cmbExportReportType, typeof(ExportReportType));
            _cmbExportReportType.SelectionChanged += cmbReportType_SelectionChanged;

            AddBinding(_cmbExportReportType, "ExportReportType", Selector.SelectedValueProperty, _currModel, converter: new Common.BindingConverter.BindConvEnumCmb(typeof(ExportReportType)));

            _cmbReportFormat = CiD.AddComboBox(_detailPanel, _Labels.ReportFormat);
            CiD.AddSourceEnum(_cmbReportFormat, typeof(ReportFormat));
            AddBinding(_cmbReportFormat, "ReportFormat", Selector.SelectedValueProperty, _currModel, converter: new Common.BindingConverter.BindConvEnumCmb(typeof(ReportFormat)));

        }

        /// <summary>
        /// Redraws _detailPanel2 with the filters for the chosen export report type. Each drawing
        /// method clears that panel itself, and an unlisted type leaves it as it was.
        /// </summary>
        private void cmbReportType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (_cmbExportReportType.SelectedValue.ToIntOrNull().ToEnum<ExportReportType>())
            {
                case ExportReportType.AdvancedReport:
                    {
                        drawingExportReportTypeAdvanced();
                    }
                    break;
                // Customers and suppliers reports share one layout with warehouse and department
                // lists.
                case ExportReportType.CustomersReport:
                case ExportReportType.SuppliersReport:
                    {
                        drawingExportReportDepartment();
                    }
                    break;
                case ExportReportType.SuppliersReportExtended:
                    {
                        drawingExportReportSuppliersExtended();
                    }
                    break;
                case ExportReportType.ItemsReport:
                    {
                        drawingExportReportItem();
                    }
                    break;
                case ExportReportType.VatReport:
                    {
                        drawingExportReportVat();
                    }
                    break;
                case ExportReportType.CashIncomeLossReport:
                    {
                        drawingExportReportCash();
                    }
                    break;
                default:
                    break;
            }
        }

     

        /// <summary>
        /// Draws the full filter set for the advanced report. It then loads price groups,
        /// warehouses, suppliers and customers in the background and restores the saved selections
        /// on the UI thread.
        /// </summary>
        private void drawingExportReportTypeAdvanced()
        {
            // Only the second panel is cleared, so the mail or folder fields in the first panel
            // survive a change of report type.
            _detailPanel2.Children.Clear();

            _intOffset = CiD.AddIntegerUpDownBase(_detailPanel2, _Labels.Offset);
            // Limits the offset to zero or below: for example, -3 is accepted and 2 is above the
            // maximum.
            _intOffset.Maximum = 0;
            _intOffset.Minimum = int.MinValue;
            AddBinding(_intOffset, "Offset", IntegerUpDown.ValueProperty, _currModel);


        

            _cmbStatisticType = CiD.AddComboBox(_detailPanel2, _Labels.Type);
            CiD.AddSourceEnum(_cmbStatisticType, typeof(AdvancedStatisticsType));

            _cmbTemporaryGrouping = CiD.AddComboBox(_detailPanel2, _Labels.TemporaryGrouping);
            // Year is passed as the temporary grouping's starting value. A saved filter overrides
            // it later on the UI thread.
            CiD.AddSourceEnum(_cmbTemporaryGrouping, typeof(AdvancedStatisticsTemporaryGrouping),null,AdvancedStatisticsTemporaryGrouping.Year.ToInt());

            _cmbCostType = CiD.AddComboBox(_detailPanel2, _Labels.Costs);
            CiD.AddSourceEnum(_cmbCostType, typeof(AdvancedStatisticsCostType));

            _cmbLevelStock = CiD.AddComboBox(_detailPanel2, _Labels.Stock);
            CiD.AddSourceEnum(_cmbLevelStock, typeof(AdvancedStatisticsLevelStock));

            // The price group combo stays empty until the background load supplies its source.
            _cmbPriceGroups = CiD.AddComboBox(_detailPanel2, _Labels.PriceGroups);


            _cmbChkWarehouses = CiD.AddCheckComboBox(_detailPanel2, _Labels.Warehouse);
            _cmbChkCustomers = CiD.AddCheckComboBox(_detailPanel2, _Labels.Customers);
            _cmbChkSuppliers = CiD.AddCheckComboBox(_detailPanel2, _Labels.Suppliers);

            _cmbGrouping = CiD.AddComboBox(_detailPanel2, _Labels.Grouping);

            // Grouping starts at ItemElements. Its element list, _cmbChkGroupingIDs, is filled by
            // _cmbGrouping_SelectionChanged according to the grouping chosen.
            CiD.AddSourceEnum(_cmbGrouping, typeof(AdvancedStatisticsGrouping),null,AdvancedStatisticsGrouping.ItemElements.ToInt());

            _cmbChkGroupingIDs = CiD.AddCheckComboBox(_detailPanel2, _Labels.Elements);

            // Attached only after the grouping source is set. The handler first runs when the
            // background load below restores the saved grouping or when the user picks one, and by
            // then _customers, _suppliers and _warehouses are loaded.
            _cmbGrouping.SelectionChanged += _cmbGrouping_SelectionChanged;

            // Service calls run off the UI thread so the window stays responsive. The four lists
            // are fetched one after another before the UI is touched.
            Task.Run(() =>
            {
                try
                {
                    _priceGroups = _service.GetPriceGroups(new PriceGroupsFilter { All = true });
                    _warehouses = _service.GetWarehouses(new WarehouseFilter { All = true });
                    _suppliers = _service.GetSuppliers(new SuppliersFilter { All = true });
                    _customers = _service.GetCustomers(new CustomersFilter { All = true });

                    // The saved detail from the previous Validate is read here. The result is
                    // checked for null before any saved value is applied.
                    var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(_currModel.SerializedDetail);


                    // The combo boxes belong to the UI thread, so filling sources and selections
                    // must go through the dispatcher. A failure inside this block is logged by the
                    // inner catch, not the outer one.
                    Dispatcher?.Invoke(() =>
                    {
                        try
                        {
                            AddSource(_cmbChkWarehouses, _warehouses, "ID", "Warehouse");
                            AddSource(_cmbChkCustomers, _customers, "ID", "Customer");
                            AddSource(_cmbChkSuppliers, _suppliers, "ID", "Society");
                            AddSource(_cmbPriceGroups, _priceGroups, "ID", "PriceGroup");

                            if (filter != null)
                            {
                                // Each saved enum value is applied as its integer, matching the
                                // int values the enum sources use as SelectedValue.
                                _cmbStatisticType.SelectedValue = filter.Type.ToIntOrNull();

                                _cmbTemporaryGrouping.SelectedValue = filter.TemporaryGrouping.ToIntOrNull();

                                _cmbCostType.SelectedValue = filter.CostType.ToIntOrNull();

                                _cmbLevelStock.SelectedValue = filter.LevelStock.ToIntOrNull();

                                _cmbPriceGroups.SelectedValue = filter.PriceGroupID.ToIntOrNull();

                                // Only loaded items whose ID appears in the saved array are
                                // checked, so saved IDs missing from the current service list are
                                // dropped without notice.
                                AddSelectedItems(_cmbChkWarehouses, _cmbChkWarehouses.ItemsSource.Cast<WarehouseModel>().Where(w => filter.WarehouseIDs.Contains(w.ID)));
                                AddSelectedItems(_cmbChkCustomers, _cmbChkCustomers.ItemsSource.Cast<CustomerModel>().Where(w => filter.CustomerID.Contains(w.ID)));
                                AddSelectedItems(_cmbChkSuppliers, _cmbChkSuppliers.ItemsSource.Cast<SupplierModel>().Where(w => filter.SupplierID.Contains(w.ID)));

                                // Setting the grouping last fires _cmbGrouping_SelectionChanged.
                                // That handler loads the element list and reselects the saved
                                // grouping IDs.
                                _cmbGrouping.SelectedValue = filter.Grouping.ToIntOrNull();
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger.Error(exception, 1000);
                        }
                    });
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, 1000);
                }
            });
        }

        /// <summary>
        /// Draws warehouse and department filters for customers and suppliers reports. Unlike the
        /// advanced layout, its background task has no try/catch.
        /// </summary>
        private void drawingExportReportDepartment()
        {
            _detailPanel2.Children.Clear();

            // The same zero-or-below offset setup is repeated in every report layout.
            _intOffset = CiD.AddIntegerUpDownBase(_detailPanel2, _Labels.Offset);
            _intOffset.Maximum = 0;
            _intOffset.Minimum = int.MinValue;
            AddBinding(_intOffset, "Offset", IntegerUpDown.ValueProperty, _currModel);

            _cmbTemporaryGrouping = CiD.AddComboBox(_detailPanel2, _Labels.TemporaryGrouping);
            CiD.AddSourceEnum(_cmbTemporaryGrouping, typeof(AdvancedStatisticsTemporaryGrouping), null, AdvancedStatisticsTemporaryGrouping.Year.ToInt());

            _cmbChkWarehouses = CiD.AddCheckComboBox(_detailPanel2, _Labels.Warehouse);
            // The checked departments are stored in the filter's GroupingIDs, not in a dedicated
            // department field. Validate reads them back there.
            _cmbChkDepartments = CiD.AddCheckComboBox(_detailPanel2, _Labels.Department);

            Task.Run(() =>
            {
                _warehouses = _service.GetWarehouses(new WarehouseFilter { All = true });
                _departments = _service.GetDepartments(new DepartmentFilter { All = true });
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(_currModel.SerializedDetail);

                Dispatcher?.Invoke(() =>
                {
                    AddSource(_cmbChkWarehouses, _warehouses, "ID", "Warehouse");
                    AddSource(_cmbChkDepartments, _departments, "ID", "Department");

                    if (filter != null)
                    {
                        _cmbTemporaryGrouping.SelectedValue = filter.TemporaryGrouping.ToIntOrNull();

                        AddSelectedItems(_cmbChkWarehouses, _cmbChkWarehouses.ItemsSource.Cast<WarehouseModel>().Where(w => filter.WarehouseIDs.Contains(w.ID)));
                        // Departments are restored from GroupingIDs, matching where Validate
                        // writes them for these two report types.
                        AddSelectedItems(_cmbChkDepartments, _cmbChkDepartments.ItemsSource.Cast<Models>().Where(w => filter.GroupingIDs.Contains(w.ID)));

                    }

                });
            });
        }

        /// <summary>
        /// Draws warehouse and supplier filters for the extended suppliers report. Validate
        /// requires exactly one supplier here.
        /// </summary>
        private void drawingExportReportSuppliersExtended()
        {
            _detailPanel2.Children.Clear();

            _intOffset = CiD.AddIntegerUpDownBase(_detailPanel2, _Labels.Offset);
            _intOffset.Maximum = 0;
            _intOffset.Minimum = int.MinValue;
            AddBinding(_intOffset, "Offset", IntegerUpDown.ValueProperty, _currModel);

            _cmbTemporaryGrouping = CiD.AddComboBox(_detailPanel2, _Labels.TemporaryGrouping);
            CiD.AddSourceEnum(_cmbTemporaryGrouping, typeof(AdvancedStatisticsTemporaryGrouping), null, AdvancedStatisticsTemporaryGrouping.Year.ToInt());

            _cmbChkWarehouses = CiD.AddCheckComboBox(_detailPanel2, _Labels.Warehouse);
            // The supplier list fills the same _cmbChkSuppliers field as the advanced layout, so
            // Validate reads SupplierID from it in either case.
            _cmbChkSuppliers = CiD.AddCheckComboBox(_detailPanel2, _Labels.Supplier);

            Task.Run(() =>
            {
                _warehouses = _service.GetWarehouses(new WarehouseFilter { All = true });
                _suppliers = _service.GetSuppliers(new SuppliersFilter { All = true });
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(_currModel.SerializedDetail);

                Dispatcher?.Invoke(() =>
                {
                    AddSource(_cmbChkWarehouses, _warehouses, "ID", "Warehouse");
                    AddSource(_cmbChkSuppliers, _suppliers, "ID", "Society");

                    if (filter != null)
                    {
                        _cmbTemporaryGrouping.SelectedValue = filter.TemporaryGrouping.ToIntOrNull();

                        AddSelectedItems(_cmbChkWarehouses, _cmbChkWarehouses.ItemsSource.Cast<WarehouseModel>().Where(w => filter.WarehouseIDs.Contains(w.ID)));
                        // Saved suppliers are restored from SupplierID, which Validate requires to
                        // hold exactly one ID for this report.
                        AddSelectedItems(_cmbChkSuppliers, _cmbChkSuppliers.ItemsSource.Cast<Models>().Where(w => filter.SupplierID.Contains(w.ID)));

                    }

                });

            });
        }

        /// <summary>
        /// Draws warehouse and item-code filters for the items report. Item codes are typed in or
        /// picked with F1 rather than chosen from a loaded list.
        /// </summary>
        private void drawingExportReportItem()
        {
            _detailPanel2.Children.Clear();

            _intOffset = CiD.AddIntegerUpDownBase(_detailPanel2, _Labels.Offset);
            _intOffset.Maximum = 0;
            _intOffset.Minimum = int.MinValue;
            AddBinding(_intOffset, "Offset", IntegerUpDown.ValueProperty, _currModel);
            
            _cmbTemporaryGrouping = CiD.AddComboBox(_detailPanel2, _Labels.TemporaryGrouping);
            CiD.AddSourceEnum(_cmbTemporaryGrouping, typeof(AdvancedStatisticsTemporaryGrouping), null, AdvancedStatisticsTemporaryGrouping.Year.ToInt());

            _cmbChkWarehouses = CiD.AddCheckComboBox(_detailPanel2, _Labels.Warehouse);


            // Holds item codes as text. Validate saves the text unchanged into the filter's
            // ItemsCode.
            _txtItems = CiD.AddTextBox(_detailPanel2, _Labels.ItemCode, TextBoxDictionary.Standard, (LabelDictionary)20);

            // PreviewKeyDown sees F1 before the text box handles the key, and F1 opens the item
            // discovery window in multi-select mode.
            _txtItems.PreviewKeyDown += (sss, eee) =>
            {
                if (eee.Key == Key.F1)
                {
                    var winFind = new DiscoveryItem(selectionMode: SelectionMode.Multiple, _client);

                    winFind.ShowEx();
                    if (winFind == null) return;
                    if (winFind.DialogResult == true)
                    {
                        // A multi-selection wins: its item codes are joined with commas and
                        // replace the whole text. Otherwise a single SelectedItem is used. A
                        // cancelled dialog leaves the text unchanged.
                        if (winFind.SelectedItems != null && winFind.SelectedItems.Any())
                        {
                            _txtItems.Text = winFind.SelectedItems.Select(s => s.ItemCode).ToStringable(',');
                        }
                        else if (winFind.SelectedItem != null)
                        {
                            _txtItems.Text = winFind.SelectedItem.ItemCode;
                        }
                    }
                }
            };


            // Only the warehouse list is fetched. Item codes come back from the saved filter as
            // plain text.
            Task.Run(() =>
            {
                _warehouses = _service.GetWarehouses(new WarehouseFilter { All = true });
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(_currModel.SerializedDetail);


                Dispatcher?.Invoke(() =>
                {
                    AddSource(_cmbChkWarehouses, _warehouses, "ID", "Warehouse");
         
                    if (filter != null)
                    {
                        _cmbTemporaryGrouping.SelectedValue = filter.TemporaryGrouping.ToIntOrNull();
                        AddSelectedItems(_cmbChkWarehouses, _cmbChkWarehouses.ItemsSource.Cast<WarehouseModel>().Where(w => filter.WarehouseIDs.Contains(w.ID)));

                        // Restoring ItemsCode overwrites anything typed before the background load
                        // finished.
                        _txtItems.Text=filter.ItemsCode;
                    }

                });

            });
        }

        /// <summary>
        /// Draws warehouse and VAT filters for the VAT report. The checked VAT codes are saved in
        /// GroupingIDs.
        /// </summary>
        private void drawingExportReportVat()
        {
            _detailPanel2.Children.Clear();

            _intOffset = CiD.AddIntegerUpDownBase(_detailPanel2, _Labels.Offset);
            _intOffset.Maximum = 0;
            _intOffset.Minimum = int.MinValue;
            AddBinding(_intOffset, "Offset", IntegerUpDown.ValueProperty, _currModel);

            _cmbTemporaryGrouping = CiD.AddComboBox(_detailPanel2, _Labels.TemporaryGrouping);
            CiD.AddSourceEnum(_cmbTemporaryGrouping, typeof(AdvancedStatisticsTemporaryGrouping), null, AdvancedStatisticsTemporaryGrouping.Year.ToInt());

            _cmbChkWarehouses = CiD.AddCheckComboBox(_detailPanel2, _Labels.Warehouse);
            _cmbChkVats = CiD.AddCheckComboBox(_detailPanel2, _Labels.Vats);

            Task.Run(() =>
            {
                _warehouses = _service.GetWarehouses(new WarehouseFilter { All = true });
                _vats = _service.GetVats(new VatFilter { All = true });
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(_currModel.SerializedDetail);

                Dispatcher?.Invoke(() =>
                {
                    AddSource(_cmbChkWarehouses, _warehouses, "ID", "Warehouse");
                    AddSource(_cmbChkVats, _vats, "ID", "VatCode");

                    if (filter != null)
                    {
                        _cmbTemporaryGrouping.SelectedValue = filter.TemporaryGrouping.ToIntOrNull();

                        AddSelectedItems(_cmbChkWarehouses, _cmbChkWarehouses.ItemsSource.Cast<WarehouseModel>().Where(w => filter.WarehouseIDs.Contains(w.ID)));
                        // VAT selections are restored from GroupingIDs, where Validate writes them
                        // for this report.
                        AddSelectedItems(_cmbChkVats, _cmbChkVats.ItemsSource.Cast<Models>().Where(w => filter.GroupingIDs.Contains(w.ID)));

                    }

                });
            });

        }

        /// <summary>
        /// Draws warehouse and cash filters for the cash income/loss report. The checked cash
        /// entries are saved in GroupingIDs.
        /// </summary>
        private void drawingExportReportCash()
        {
            _detailPanel2.Children.Clear();

            _intOffset = CiD.AddIntegerUpDownBase(_detailPanel2, _Labels.Offset);
            _intOffset.Maximum = 0;
            _intOffset.Minimum = int.MinValue;
            AddBinding(_intOffset, "Offset", IntegerUpDown.ValueProperty, _currModel);

            _cmbTemporaryGrouping = CiD.AddComboBox(_detailPanel2, _Labels.TemporaryGrouping);
            CiD.AddSourceEnum(_cmbTemporaryGrouping, typeof(AdvancedStatisticsTemporaryGrouping), null, AdvancedStatisticsTemporaryGrouping.Year.ToInt());

            _cmbChkWarehouses = CiD.AddCheckComboBox(_detailPanel2, _Labels.Warehouse);
            _cmbChkCash = CiD.AddCheckComboBox(_detailPanel2, _Labels.Cash);

            Task.Run(() =>
            {
                _warehouses = _service.GetWarehouses(new WarehouseFilter { All = true });
                // A null service result or a null CashBarrierModels becomes an empty array, so the
                // cash list gets an empty source rather than null.
                _cash = _service.GetCashBarriers(new CashBarrierFilter { All = true })?.CashBarrierModels??new CashBarrierModel[0];
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(_currModel.SerializedDetail);

                Dispatcher?.Invoke(() =>
                {
                    AddSource(_cmbChkWarehouses, _warehouses, "ID", "Warehouse");
                    AddSource(_cmbChkCash, _cash, "ID", "CashName");

                    if (filter != null)
                    {
                        _cmbTemporaryGrouping.SelectedValue = filter.TemporaryGrouping.ToIntOrNull();

                        AddSelectedItems(_cmbChkWarehouses, _cmbChkWarehouses.ItemsSource.Cast<WarehouseModel>().Where(w => filter.WarehouseIDs.Contains(w.ID)));
                        // Cash selections are restored from GroupingIDs, matching the
                        // CashIncomeLossReport case in Validate.
                        AddSelectedItems(_cmbChkCash, _cmbChkCash.ItemsSource.Cast<Models>().Where(w => filter.GroupingIDs.Contains(w.ID)));

                    }

                });

            });

        }

        /// <summary>
        /// Refills the element list for the chosen grouping. Brands, categories, departments and
        /// VATs are fetched from the service; customers, suppliers and warehouses come from the
        /// arrays cached by the advanced report load.
        /// </summary>
        private void _cmbGrouping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old source is dropped at once so elements of the previous grouping are never
            // shown or checked under the new one.
            _cmbChkGroupingIDs.ItemsSource = null;
            // The selection and the saved filter are captured on the UI thread, because the
            // background task below must not read controls.
            var selected = _cmbGrouping.SelectedValue;

            var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(_currModel.SerializedDetail);

            Task.Run(() =>
            {
                try
                {
                    // Groupings with no case here, such as the ItemElements starting value, leave
                    // the element list empty.
                    switch (selected.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsGrouping>())
                    {
                        case AdvancedStatisticsGrouping.BrandElements:
                            {
                                var brands = _service.GetBrands();
                                Dispatcher?.Invoke(() =>
                                {
                                    AddSource(_cmbChkGroupingIDs, brands, "ID", "Brand");
                                });
                            }
                            break;
                        case AdvancedStatisticsGrouping.CategoryElements:
                            {
                                var categories = _service.GetItemCategories(new ItemsCategoriesFilter { All = true });
                                Dispatcher?.Invoke(() =>
                                {
                                    AddSource(_cmbChkGroupingIDs, categories, "ID", "Category");
                                });
                            }
                            break;
                        // No fetch is needed for customers. The list already loaded by
                        // drawingExportReportTypeAdvanced is reused.
                        case AdvancedStatisticsGrouping.CustomerElements:
                            {
                                Dispatcher?.Invoke(() =>
                                {
                                    AddSource(_cmbChkGroupingIDs, _customers, "ID", "Customer");
                                });
                            }
                            break;
                        case AdvancedStatisticsGrouping.DepartmentElements:
                            {
                                var departments = _service.GetDepartments(new DepartmentFilter { All = true });
                                Dispatcher?.Invoke(() =>
                                {
                                    AddSource(_cmbChkGroupingIDs, departments, "ID", "Department");
                                });
                            }
                           
                            break;
                        // Suppliers and warehouses, like customers, come from the cached arrays,
                        // so they appear only after the advanced report's background load has
                        // filled them.
                        case AdvancedStatisticsGrouping.SupplierElements:
                            Dispatcher?.Invoke(() =>
                            {
                                AddSource(_cmbChkGroupingIDs, _suppliers, "ID", "Society");
                            });
                            break;
                        case AdvancedStatisticsGrouping.VatElements:
                            {
                                var vats = _service.GetVats(new VatFilter { All = true });
                                Dispatcher?.Invoke(() =>
                                {
                                    AddSource(_cmbChkGroupingIDs, vats, "ID", "VatCode");
                                });
                            }
                            break;
                        case AdvancedStatisticsGrouping.WarehouseElements:
                            Dispatcher?.Invoke(() =>
                            {
                                AddSource(_cmbChkGroupingIDs, _warehouses, "ID", "Warehouse");
                            });
                            break;
                        default:
                            break;
                    }

                    // Saved element IDs are reselected after the new list is set, only under the
                    // grouping they were saved with.
                    if (filter!=null && filter.Grouping == selected.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsGrouping>() && filter.GroupingIDs.Any())
                    {
                        Dispatcher?.Invoke(() =>
                        {
                            AddSelectedItems(_cmbChkGroupingIDs, _cmbChkGroupingIDs.ItemsSource.Cast<Models>().Where(w => filter.GroupingIDs.Contains(w.ID)));
                        });
                    }
                }
                catch (Exception exception)
                {
                    // Errors from the service calls or from reselection are logged. The element
                    // list then stays empty.
                    Logger.Error(exception, 1000);
                }
            });
        }

        #endregion


        #region Step Navigation Methods

        /// <summary>
        /// Get Next Step Page
        /// </summary>
        /// <returns></returns>
        public override AncestralStepWizard GetNextStepPage()
        {
            // No next page is returned, so completing this page through Validate ends the wizard.
            return null;
        }

        /// <summary>
        /// Get Previous Step Page
        /// </summary>
        /// <returns></returns>
        public override AncestralStepWizard GetPreviousStepPage()
        {
            // No previous page is returned from this page either.
            return null;
        }

        /// <summary>
        /// validate data
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // Any exception while building the filter is logged and returns false, so the wizard
            // stays open and the model is not set as the result.
            try
            {
                // A missing name stops validation before anything is serialized.
                if (_currModel.Name.IsNullOrEmpties())
                {
                    (new PopUp(TypePopUp.Error, _Labels.NameNotValid)).ShowEx();
                    return false;
                }

                // The switch follows the model's ExportReportType. Each case reads only the
                // controls that the matching drawing method created, and other types leave
                // SerializedDetail untouched.
                switch (_currModel.ExportReportType)
                {
                    case ExportReportType.AdvancedReport:
                        {
                            // An empty enum combo falls back to enum value 0, while LevelStock
                            // falls back to All. An empty price group becomes a null PriceGroupID.
                            var filter = new AdvancedStatisticsFilter
                            {
                                CostType = _cmbCostType.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsCostType>() ?? 0,

                                CustomerID = _cmbChkCustomers.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),

                                Grouping = _cmbGrouping.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsGrouping>() ?? 0,
                                GroupingIDs = _cmbChkGroupingIDs.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),

                                LevelStock = _cmbLevelStock.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsLevelStock>() ?? AdvancedStatisticsLevelStock.All,

                                PriceGroupID = _cmbPriceGroups.SelectedValue.ToLongOrNull(),

                                SupplierID = _cmbChkSuppliers.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),

                                TemporaryGrouping = _cmbTemporaryGrouping.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsTemporaryGrouping>() ?? 0,

                                Type = _cmbStatisticType.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsType>() ?? 0,

                                WarehouseIDs = _cmbChkWarehouses.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),

                            };
                            // The JSON replaces the previous SerializedDetail entirely, so any
                            // filter field not set in this case is lost.
                            _currModel.SerializedDetail = JsonSerializer.SerializeToString(filter);
                        }
                        break;
                    case ExportReportType.CustomersReport:
                    case ExportReportType.SuppliersReport:
                        {
                            // Departments go into GroupingIDs, the field
                            // drawingExportReportDepartment restores them from.
                            var filter = new AdvancedStatisticsFilter
                            {
                                GroupingIDs = _cmbChkDepartments.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),
                                TemporaryGrouping = _cmbTemporaryGrouping.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsTemporaryGrouping>() ?? 0,
                                WarehouseIDs = _cmbChkWarehouses.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),

                            };
                            _currModel.SerializedDetail = JsonSerializer.SerializeToString(filter);
                        }
                        break;
                    case ExportReportType.SuppliersReportExtended:
                        {
                            var filter = new AdvancedStatisticsFilter
                            {
                                SupplierID = _cmbChkSuppliers.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),

                                TemporaryGrouping = _cmbTemporaryGrouping.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsTemporaryGrouping>() ?? 0,

                                WarehouseIDs = _cmbChkWarehouses.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),

                            };

                            // Exactly one supplier is required. With two checked, for example, an
                            // error popup appears, false is returned and SerializedDetail keeps
                            // its old value.
                            if (filter.SupplierID.Length!=1)
                            {
                                new PopUp(TypePopUp.Error, _Labels.IsNecessarySelectedOneSupplier, null, (TextBlockDictionary)14).ShowEx();
                                return false;
                            }

                            _currModel.SerializedDetail = JsonSerializer.SerializeToString(filter);
                        }
                        break;
                    case ExportReportType.ItemsReport:
                        {
                            // The item codes are stored as the raw text of _txtItems, for example
                            // "A1,B2" after a two-item F1 selection.
                            var filter = new AdvancedStatisticsFilter
                            {
                                ItemsCode = _txtItems.Text,
                                TemporaryGrouping = _cmbTemporaryGrouping.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsTemporaryGrouping>() ?? 0,
                                WarehouseIDs = _cmbChkWarehouses.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),
                            };
                            _currModel.SerializedDetail = JsonSerializer.SerializeToString(filter);
                        }
                        break;
                    case ExportReportType.CashIncomeLossReport:
                        {
                            var filter = new AdvancedStatisticsFilter
                            {
                                GroupingIDs = _cmbChkCash.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),
                                TemporaryGrouping = _cmbTemporaryGrouping.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsTemporaryGrouping>() ?? 0,
                                WarehouseIDs = _cmbChkWarehouses.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),
                            };
                            _currModel.SerializedDetail = JsonSerializer.SerializeToString(filter);
                        }
                        break;
                    case ExportReportType.VatReport:
                        {
                            var filter = new AdvancedStatisticsFilter
                            {
                                TemporaryGrouping = _cmbTemporaryGrouping.SelectedValue.ToIntOrNull().ToEnumOrNull<AdvancedStatisticsTemporaryGrouping>() ?? 0,
                                WarehouseIDs = _cmbChkWarehouses.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),
                                GroupingIDs = _cmbChkVats.SelectedItems?.Cast<Models>().Select(s => s.ID).ToArray(),
                            };
                            _currModel.SerializedDetail = JsonSerializer.SerializeToString(filter);
                        }
                        break;
                    default:
                        break;
                }


                // Stamping happens only after every check and the serialization have passed.
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
    
                // The edited model becomes the wizard result, and RefreshView is set on the
                // hosting page wizard.
                ModelResult = _currModel;
                ((PageWizard)PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception exception)
            {
                // The error code argument is the same one used by every catch in this class.
                Logger.Error(exception, 1000);
                return false;
            }
        }
        #endregion

    }

}
