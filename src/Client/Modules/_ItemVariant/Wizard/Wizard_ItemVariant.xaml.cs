/*
 * Edits one item variant: a header with code and description, and a grid of variant lines, loaded
 * from and saved through the client service. The constructor takes the model, hands it to the base
 * autosave, and builds the header and detail tabs bound to that model instance. AfterLoad then
 * fetches server config and, for an empty code, a default numeration code off the UI thread. Grid
 * deletes, row additions and row edits copy the grid list back into the model through
 * updateHeader. Save validates, sends the model, and rebinds every control to the model the server
 * returns. Close offers to save when the header or any line has changed.
 */
using _Labels = CynerenLabels._Labels.Labels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model.Filter;
using Common.Model.Internal;
using Common.Model;
using Client.Services;
using Common.Service.ServiceModel.Documents;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.GlobalProperties;
using CR_ClientManagerService;
using VisualApplicationFramework.Progress_Bar;

namespace Client.Modules._ItemVariant.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_ItemVariant.xaml.
    /// </summary>
    public partial class Wizard_ItemVariant : PageAncestralHeaderDetail
    {
        /// <summary>
        /// Built from _client in the constructor. Every server call here goes through it: config,
        /// numeration, save and delete.
        /// </summary>
        private Service _service;
        private Button _btnTakeCode;
        private Button _btnPrintLabels;
        private Button _btnPrintLabelsDiscount;
        private Button _btnLoadChangePrice;
        private Button _btnLoadFromDevice;
        private TextBox _txtCode;
        private TextBox _txtDescription;
        private TextBox _txtItemCount;
        private ComboBox _cmbPriceGroup;
        
        /// <summary>
        /// The instance that the text boxes, grid and autosave point at. save replaces it with the
        /// server's copy, so bindings made before that still target the old object until save
        /// rebinds them.
        /// </summary>
        private ItemVariantModel _currModel;

        private TabItem _tabGeneral;
        private TabItem _tabItemsRow;

        private DataGridCustom _dtgItemVariantLine;
        private DataGridColumnButtonCustom _deleteBtn;

        protected override Common.Model.Models CurrentModel => _currModel;

        private CR_ClientManagerService.ClientManagerService _client;
        private PopUpProgressBar _progressBarRole;
        private Common.Model.ServerConfigModel _serverConfigModel;

        /// <summary>
        /// InitializeComponent runs first so the base page's containers exist before DrawingHeader
        /// and DrawingDetail add controls to them. The model must be final before those two calls,
        /// because their bindings capture the instance held at that moment.
        /// </summary>
        public Wizard_ItemVariant(string namePage, CR_ClientManagerService.ClientManagerService client, ItemVariantModel model, string title, System.Drawing.Bitmap logo) : base(title, logo, "Wizard_ItemVariant")
        {
            this.InitializeComponent();
            _client = client;
            _service = new Service(_client);

            this.Topmost = false;

            _currModel = model;

            // The lambda reads the field each time it is called, so the base sees the current
            // model, not only the one passed in. The returned model replaces the passed one.
            _currModel = StartAutosaveAndCheckPending(() => _currModel);

            DrawingHeader();
            DrawingDetail();
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            _txtCode.Focus();

            // The service calls run on a pool thread. Only the text box update is marshalled
            // through Dispatcher, because WPF controls may only be touched from their own thread.
            Task.Run(() =>
            {
                bool needDataChanged = false;
                _serverConfigModel = _service.GetServerConfig(new ServerConfigFilter(false, false));

                // A default code is fetched only when the model has no code. An existing code is
                // never overwritten here.
                if (_currModel.Code.IsNullOrEmpties())
                {
                    GetDefaultNumerationDefaultResponse response = _service.GetDefaultNumerationDefault(Common.Enum.NumerationType.ITEMVARIANT);
                    if (response.Result && response.NumerationsModel != null)
                    {
                        // The model property is set from the pool thread. The text box is then set
                        // explicitly, through Dispatcher, so the field and the control agree.
                        _currModel.Code = response.NumerationsModel.GetNumerationCode();
                        
                        Dispatcher?.Invoke(() =>
                        {
                            _txtCode.Text = _currModel.Code;
                        });

                        needDataChanged = true;
                    }
                }

                // The model is marked changed only when a code was actually assigned. A load that
                // finds nothing to fill leaves the change state alone.
                if (needDataChanged)
                {
                    _currModel.DataChanged();
                }
            });
        }


        protected override void DrawingHeader()
        {
            try
            {
                _tabGeneral = CiD.AddTabItem(_tabHeader, _Labels.Header, TabItemDictionary.BasicTabItemHeight300);
                // Nesting is tab, scroll view, border stack panel, wrap panel. The code field and
                // its button sit in an inner stack panel, and the description sits directly in the
                // wrap panel.
                WrapPanel wpnl_border = CiD.AddWrapPanel(CiD.AddStackPanel(CiD.AddScrollView(_tabGeneral), StackPanelDictionary.BasicBorder), WrapPanelDictionary.BasicWrapPanel);
                StackPanel wpnl = CiD.AddStackPanel(wpnl_border, StackPanelDictionary.BasicStackPanel);
                _txtCode = CiD.AddTextBox(wpnl, _Labels.Code, TextBoxDictionary.TextBoxID, LabelDictionary.BasicLabel);
                CiD.AddBinding(_txtCode, nameof(_currModel.Code), TextBox.TextProperty, _currModel);
                // Image-only button with empty text. Its handler requests a fresh numeration code.
                _btnTakeCode = CiD.AddButton(wpnl, "", _Labels.Prefix_Img, ButtonDictionary.ButtonCustomer, ImageDictionary.BasicImage, LabelDictionary.BasicLabelButton);
                _btnTakeCode.Click += btnTakeCode_Clic;

                _txtDescription = CiD.AddTextBox(wpnl_border, _Labels.Description, TextBoxDictionary.TextBoxWizard, LabelDictionary.BasicLabel);

                CiD.AddBinding(_txtDescription, nameof(_currModel.Description), TextBox.TextProperty, _currModel);
                _txtDescription.MinWidth = 935;

                // Called after the bindings exist, so their targets see the model's current
                // values.
                _currModel.DataChanged();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        protected override void DrawingDetail()
        {
            try
            {
                _tabItemsRow = CiD.AddTabItem(_tabDetail, _Labels.Line, TabItemDictionary.BasicSingleTabItem);
                _dtgItemVariantLine = CiD.AddDataGrid(_tabItemsRow, DataGridDictionary.DataGridWizardWithColumnWidth);


                // Each column gets a filter function that casts the row to ItemVariantLineModel
                // and filters on that column's own property.
                DataGridTextColumnCustom number = new DataGridTextColumnCustom(nameof(ItemVariantLineModel.VariantCode), _Labels.VariantCode, 300, _dtgItemVariantLine, new FilterFunction((t, s) => { return f => FilterHelper.FilterCust((f as ItemVariantLineModel).VariantCode, t, s); }));
                _dtgItemVariantLine.Columns.Add(number);
                _dtgItemVariantLine.Columns.Add(new DataGridTextColumnCustom(nameof(ItemVariantLineModel.Description), _Labels.Description, 300, _dtgItemVariantLine, new FilterFunction((t, s) => { return f => FilterHelper.FilterCust((f as ItemVariantLineModel).Description, t, s); })));

                _deleteBtn = new DataGridColumnButtonCustom(_Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.ButtonDelete);
                _dtgItemVariantLine.Columns.Add(_deleteBtn);

                // Removes the selected row by rebuilding the array without it. Rows are compared
                // by reference. The new-row placeholder is excluded, because it is not a real
                // line.
                _deleteBtn.OnClick += (sender, e) =>
                {
                    if (_dtgItemVariantLine.SelectedItem != null && _dtgItemVariantLine.SelectedItem != CollectionView.NewItemPlaceholder)
                    {
                        _currModel.ItemVariantLines = _dtgItemVariantLine.ItemsSource.Cast<ItemVariantLineModel>().Where(t => t != _dtgItemVariantLine.SelectedItem).ToArray();
                        // Assigning a fresh list gives the grid a new default view, and the
                        // CollectionChanged handler from the initial load stays on the old view.
                        // That is why updateHeader is called directly here.
                        _dtgItemVariantLine.ItemsSource = _currModel.ItemVariantLines.ToList();
                        updateHeader();
                    }
                };

                _dtgItemVariantLine.RowEditEnding += dtgItemVariantLine_RowEditEnding;

                GlobalProperty.Instance();
                if (_currModel != null)
                {
                    // ToList hands the grid its own list, separate from the model's array. Rows
                    // added in the grid reach ItemVariantLines only when updateHeader copies them
                    // back.
                    _dtgItemVariantLine.ItemsSource = _currModel.ItemVariantLines.ToList();
                    // Fires when rows are added or removed through the grid's view and syncs them
                    // into the model.
                    CollectionViewSource.GetDefaultView(_dtgItemVariantLine.ItemsSource).CollectionChanged += (sender, e) =>
                    {
                        updateHeader();
                    };
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }
        /// <summary>
        /// Stamps audit fields on the edited line. ID 0 marks a line that has never been saved, so
        /// it also gets creation date and user. Every line gets update date and user.
        /// </summary>
        void dtgItemVariantLine_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.Row.Item is ItemVariantLineModel model)
            {
                if (model.ID == 0)
                {
                    model.CreationDate = DateTime.Now;
                    model.CreatedBy = GlobalProperty.Instance().User;
                }
                model.UpdateDate = DateTime.Now;
                model.UpdateBy = GlobalProperty.Instance().User;

                model.DataChanged();
            }
        }


        

        
        /// <summary>
        /// Fills the base class's button fields and wires each to its handler in this page.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSave = CiD.AddButton(wrapPanel, _Labels.Save, _Labels.Save_Img, ButtonDictionary.ButtonWizard, ImageDictionary.ImageButtonWizard, LabelDictionary.BasicLabelButton);
            _btnSave.Click += save_Click;

            _btnDelete = CiD.AddButton(wrapPanel, _Labels.Delete, _Labels.Delete_Img, ButtonDictionary.ButtonWizard, ImageDictionary.ImageButtonWizard, LabelDictionary.BasicLabelButton);
            _btnDelete.Click += delete_Click;

            _btnReport = CiD.AddButton(wrapPanel, _Labels.Export, _Labels.Export_Img, ButtonDictionary.ButtonWizard, ImageDictionary.ImageButtonWizard, LabelDictionary.BasicLabelButton);
            _btnReport.Click += export_Click;

            _btnClose = CiD.AddButton(wrapPanel, _Labels.Close, _Labels.Close_Img, ButtonDictionary.ButtonWizard, ImageDictionary.ImageButtonWizard, LabelDictionary.BasicLabelButton);
            _btnClose.Click += btnClose_Click;
        }


        /// <summary>
        /// Copies the header and lines from the controls into the model and stamps the update
        /// audit. Code and description are copied explicitly even though they are bound. Returns
        /// false after an info popup when the code is rejected, and returns false, after logging,
        /// on any exception.
        /// </summary>
        public bool Validate()
        {
            try
            {
                // The grid filter is cleared before the lines are read back.
                _dtgItemVariantLine.ClearFilter();

                if (_txtCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.INFO, _Labels.VariantCodeNotValid, null, TextBlockDictionary.BasicTextBlock, LabelDictionary.BasicLabelWizard).ShowEx();
                    return false;
                }
                _currModel.Code = _txtCode.Text;

                _currModel.Description = _txtDescription.Text;
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // The model's lines become exactly the grid's current ItemsSource contents.
                _currModel.ItemVariantLines = _dtgItemVariantLine.ItemsSource.Cast<ItemVariantLineModel>().ToArray();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }


        /// <summary>
        /// A code is fetched only for an unsaved model (ID 0). With the null-conditional chain, a
        /// missing response or numeration leaves the code null instead of throwing.
        /// </summary>
        private void btnTakeCode_Clic(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_currModel.ID == 0)
                {
                    _currModel.Code = _service.GetDefaultNumerationDefault(Common.Enum.NumerationType.ITEMVARIANT)?.NumerationsModel?.GetNumerationCode();
                    _txtCode.Text = _currModel.Code;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Shared sync point used by row deletion and the view's CollectionChanged handlers. It
        /// replaces the model's lines with the grid list and marks the model changed.
        /// </summary>
        private void updateHeader()
        {
            _currModel.ItemVariantLines = _dtgItemVariantLine.ItemsSource.Cast<ItemVariantLineModel>().ToArray();
            _currModel.DataChanged();
        }

        /// <summary>
        /// Returns true only after validation, a successful service response and the rebinding all
        /// complete. Every failure path shows a popup and returns false.
        /// </summary>
        bool save()
        {
            try
            {
                if (Validate() == false)
                {
                    new PopUp(TypePopUp.INFO, _Labels.ErrorValidation, null, TextBlockDictionary.TextBlockProductAKASearch, LabelDictionary.BasicLabelWizard).ShowEx();
                    return false;
                }

                // The wait cursor wraps the synchronous service call. The catch block restores the
                // arrow in case the call throws.
                GlobalStaticMethods.MouseStateWait();
                var response = _service.AddOrUpdateItemVariant(_currModel);
                GlobalStaticMethods.MouseStateArrow();
                // A null response and a response with Result false are both treated as a failed
                // save.
                if (response == null || !response.Result)
                {
                    new PopUp(TypePopUp.ERROR, _Labels.AddOrUpdateError, null, TextBlockDictionary.BasicTextBlock, LabelDictionary.BasicLabelWizard).ShowEx();
                    return false;
                }

                // From here on the page works on the server's copy of the model.
                _currModel = response.ItemVariantModel;

                // Reads the ID of the model the server returned, so the creation stamp applies
                // only if that copy still has ID 0.
                if (_currModel.ID == 0)
                {
                    _currModel.CreationDate = DateTime.Now;
                    _currModel.CreatedBy = GlobalProperty.Instance().User;
                }
                _currModel.UpdateDate = DateTime.Now;
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                // Rebinding is needed because the earlier bindings still point at the replaced
                // model object.
                CiD.AddBinding(_txtCode, nameof(_currModel.Code), TextBox.TextProperty, _currModel);
                CiD.AddBinding(_txtDescription, nameof(_currModel.Description), TextBox.TextProperty, _currModel);
                // The grid gets a fresh list from the new model, so the CollectionChanged sync has
                // to be attached again on the new default view.
                _dtgItemVariantLine.ItemsSource = _currModel.ItemVariantLines.ToList();
                CollectionViewSource.GetDefaultView(_dtgItemVariantLine.ItemsSource).CollectionChanged += (sender, e) =>
                {
                    updateHeader();
                };

                new PopUp(TypePopUp.INFORMATION, _Labels.SaveDone, null, TextBlockDictionary.TextBlockProductAKASearch, LabelDictionary.BasicLabelWizard).ShowEx();

                // Autosave data is cleared only after a successful save.
                ClearAutosave();

                return true;
            }
            catch (Exception ex)
            {
                new PopUp(TypePopUp.ERROR, _Labels.AddOrUpdateError, null, TextBlockDictionary.BasicTextBlock, LabelDictionary.BasicLabelWizard).ShowEx();
                Logger.Error(ex);

                GlobalStaticMethods.MouseStateArrow();
                return false;
            }
        }
        
        /// <summary>
        /// Asks only when the header or at least one line reports changes. A dialog result of true
        /// or null both mean save. If the save fails the window stays open; otherwise it closes.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.IsChanged || _currModel.ItemVariantLines.Any(w => w.IsChanged))
            {
                var closingQuestion = new PopUp(TypePopUp.QUESTION, _Labels.SavingBeforeClose, null, TextBlockDictionary.TextBlockProductAKASearch, LabelDictionary.BasicLabelWizard);
                closingQuestion.ShowEx();
                if (closingQuestion.DialogResult != false)
                {
                    if (!save())
                    {
                        return;
                    }
                }
            }

            this.Close();
        }

        /// <summary>
        /// Shows the two lists side by side in a DoubleList inside an INPUTRIGHT popup. Returns
        /// true unless the dialog result is false, so a null result counts as confirmed.
        /// </summary>
        private bool graphicSelectProperty(List<KeyString> listPropertySelected, List<KeyString> listPropertyDescriptorTrue)
        {
            var dbLine = new DoubleList<KeyString>(delegate (KeyString keyString) { return new ListViewItemExtended<KeyString>(null, keyString, ListViewItemDictionary.BasicListViewItemExtended) { Content = CiD.AddLabel(null, keyString.Value, LabelDictionary.LabelAutorizationViewGroups) }; }, listPropertyDescriptorTrue, listPropertySelected, _Labels.DoubleListLeft, _Labels.DoubleListRight);
            PopUp popup = new PopUp(TypePopUp.INPUTRIGHT, _Labels.SelectField, this, TextBlockDictionary.TextBlockProductAKASearch, LabelDictionary.BasicLabelWizard);
            popup.ControlWrapPanel.Children.Add(dbLine);
            popup.ShowEx();
            return popup.DialogResult != false;
        }

        /// <summary>
        /// Exports only when the model has lines. Candidate columns come from
        /// ItemVariantLineModel's properties, and the user picks among them in the popup. The file
        /// name is the ItemList label, an underscore, and the description.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            List<KeyString> listPropertySelected = new List<KeyString>();
            List<KeyString> listPropertyDescriptorTrue = new List<KeyString>();


            string fileName;
            

            // Reads the model's lines, not the grid, so it exports what the last sync copied into
            // the model.
            List<ItemVariantLineModel> list = _currModel.ItemVariantLines.ToList();
            if (list.Count > 0)
            {
                ExportToExcelHelper.ListDescriptorTrue(listPropertyDescriptorTrue, typeof(ItemVariantLineModel), 2);
                if (graphicSelectProperty(listPropertySelected, listPropertyDescriptorTrue))
                {
                    
                    fileName = _Labels.ItemList + "_" + _currModel.Description;
                    ExportToExcelHelper.ExportToExcel<ItemVariantLineModel>(listPropertySelected, fileName, list, "");
                }
            }
        }

        /// <summary>
        /// An unsaved model (ID 0) just closes the page without a server call. A saved one is
        /// deleted through the service first, and the page stays open with an error popup if that
        /// fails.
        /// </summary>
        private void delete_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.ID != 0 && !_service.DeleteItemVariants(new ItemVariantModel[] { _currModel }).Result)
            {
                new PopUp(TypePopUp.ERROR, _Labels.DeleteError, null, TextBlockDictionary.BasicTextBlock, LabelDictionary.BasicLabelWizard).ShowEx();
                return;
            }
            Close();
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            save();
        }


        

        /// <summary>
        /// Nothing to release here. Both overrides are empty.
        /// </summary>
        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }
    }
}
