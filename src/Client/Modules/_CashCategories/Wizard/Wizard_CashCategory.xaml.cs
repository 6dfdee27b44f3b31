/*
 * Edits one cash category in a single-step wizard. Drawing builds the form from the model, and
 * Validate checks the inputs and copies them back into that same model instance. The image
 * handlers change the model's picture directly as the user acts. On success the mutated model
 * becomes ModelResult. A server-map tab is added only when the current token's server type is
 * Master.
 */
using System;
using CR_ClientManagerService;

using NerpLabels._Labels;
using _Labels = NerpLabels._Labels;
using Xceed.Wpf.Toolkit;
using VisualApplicationFramework.Wizard;
using Client.Services;
using VisualApplicationFramework;
using Common.Model;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.StringFormat;
using Common.Model.Filter;
using System.Windows.Controls;
using Common.GlobalProperties;
using VisualApplicationFramework.Controls.CustomControl;
using System.Windows.Media;

namespace Client.Modules._CashCategories.Wizard {
    /// <summary>
    /// Logica di interazione per Wizard_CashCategory.xaml
    /// </summary>
    public partial class Wizard_CashCategory : AncestralStepWizard {
     private Service _service;
        private System.Windows.Controls.TextBox _txtName;
        private Xceed.Wpf.Toolkit.ColorPicker _cpkColor;
        private System.Windows.Controls.ComboBox _cmbVat;
       private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// This is the instance the caller passed in. Validate and the image handlers write into it
        /// directly, so image changes land on it before Validate runs.
        /// </summary>
        private CashCategoryModel _currModel;
        private  TabItem _tabGeneral;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intCashOrder;
        private VisualApplicationFramework.Controls.CustomControl.ButtonCust _btnImgCashCat;

        public Wizard_CashCategory(CashCategoryModel model, string title, Service service, CR_ClientManagerService.ClientManagerService client)
          : base(model, title, StepType.Base | ((model.ID == 0) ? StepType.None : StepType.Delete)) {
            InitializeComponent();
            _currModel = model;
            _service = service;
            _client = client;
            
        }
        #region Drawing
        protected override void Drawing() {
            _tab = CiD.AddTabControl(null, TabControlDictionary.Base);
            this.Content = _tab;

            #region Tab General
            _tabGeneral = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.General, TabItemDictionary.Base);
            StackPanel containergeneral = CiD.AddStackPanel(_tabGeneral, StackPanelDictionary.BaseWithMargins);
            WrapPanel wpgeneral = CiD.AddWrapPanel(containergeneral, WrapPanelDictionary.Base);
     _txtName = CiD.AddTextBox(wpgeneral, _Labels.Labels.Name, TextBoxDictionary.Large, LabelDictionary.Call_Bold_A_Chocolate);
            _cmbVat = CiD.AddComboBox(wpgeneral, _Labels.Labels.Vat, LabelDictionary.Call_Bold_A_Chocolate, ComboboxDictionary.Base);
            // The VAT combo lists the service's VATs with ID as the value and VatCode as the text,
            // so SelectedValue holds a VAT ID.
            CiD.AddSource(_cmbVat, _service.GetVats(), "ID", "VatCode");
            _cpkColor = CiD.AddColorPicker(wpgeneral, _Labels.Labels.Color, ColorPickerDictionary.Base,"", LabelDictionary.Call_Bold_A_Chocolate);
    _intCashOrder = CiD.AddIntegerUpDownBase(wpgeneral, _Labels.Labels.CashOrder, IntegerUpDownDictionary.Base, LabelDictionary.Call_Bold_A_Chocolate);
      // Default cash order for new categories; edit mode overwrites it from the model.
      _intCashOrder.Value = 100;

            wpgeneral = CiD.AddWrapPanel(containergeneral, WrapPanelDictionary.Base);
             _btnImgCashCat = CiD.AddButton(wpgeneral, _Labels.Labels.AddImg_Img, ButtonDictionary.DimButtonLongHeight, ImageDictionary.ImageWaitress);
      _btnImgCashCat.MouseDoubleClick += btnImgCat_Click;
            // Double-clicking picks an image file; releasing the right mouse button clears the
            // image.
            _btnImgCashCat.PreviewMouseRightButtonUp += btnImgCat_PreviewMouseRightButtonDown;

   if (IsEdit) {
               _txtName.Text = _currModel.Name;
                // The stored hex color is resolved through ColorHelper against its extended color
                // list, and the result's R, G and B fields build the picker color.
                var colorNameFromHexRgb = ColorHelper.getColorNameFromHexRgb(_currModel.Color, ColorHelper.ColorsListExtend);
 _cmbVat.SelectedValue = _currModel.VatId;
                _cpkColor.SelectedColor = System.Windows.Media.Color.FromRgb((byte)colorNameFromHexRgb.R, (byte)colorNameFromHexRgb.G, (byte)colorNameFromHexRgb.B);
                _intCashOrder.Value = _currModel.CashOrder;
    // The button keeps its placeholder image when the model has no image.
    if (!_currModel.Image.IsNullOrEmpty()) {
       _btnImgCashCat.Image.Source = ImageHelper.ToBitmapImage(_currModel.Image);
                }
            }
     #endregion

     #region Tab Server
            if (GlobalProperty.Instance().Token.ServerType == ServerType.Master) {
                // Setting All to true requests the full slave server list for the map tab.
                var serverSlaves = _service.GetServerSlaves(new ServerSlaveFilter(false, false) { All = true });
       DrawingTabServerMap(serverSlaves, _currModel, true);
            }
            #endregion
   
        }
        #endregion
        #region AncestralStepWizard
        /// <summary>
        /// Both step methods return null, so the wizard has only this one page.
        /// </summary>
        public override AncestralStepWizard GetNextStepPage() {
            return null;
        }
        public override AncestralStepWizard GetPreviousStepPage() {
            return null;
        }
        public override bool Validate() {
            try
            {
                // Checks run in the order name, color, VAT. Each shows its own warning and stops
                // at the first failure, and the model is changed only after all of them pass.
                if (_txtName.Text.IsNullOrEmpties())
                {
                    var _warning = new PopUp(TypePopUp.Warning, _Labels.Labels.NameNotValid);
                    _warning.ShowEx();
                    return false;
                }
                if (!_cpkColor.SelectedColor.HasValue)
                {
                    var _warning = new PopUp(TypePopUp.Warning, _Labels.Labels.ColorNotValid);
                    _warning.ShowEx();
                    return false;
                }
                if (_cmbVat.SelectedValue == null && !_cmbVat.SelectedValue.ToLongOrNull().HasValue)
                {
                    var _warning = new PopUp(TypePopUp.Warning, _Labels.Labels.VatNotValid);
                    _warning.ShowEx();
                    return false;
                }
                var color = _cpkColor.SelectedColor.Value;
                _currModel.Name = _txtName.Text;
                _currModel.VatId = _cmbVat.SelectedValue.ToLong();
                _currModel.Color = ColorHelper.gexHexColor(color.B, color.G, color.R);
                // Audit fields take the current user and the local time.
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                _currModel.CashOrder = _intCashOrder.Value;

                // Server assignments are copied into the model before it becomes ModelResult, and
                // the parent PageWizard is flagged to refresh its view.
                SetServerMap(_currModel);
                ModelResult = _currModel;
                ((PageWizard)PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Any exception is logged and treated as a failed validation.
                return false;
            }
        }
        #endregion

    #region Handled
        private void btnImgCat_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Sets the model image to null and restores the placeholder icon.
            _currModel.Image = null;
            _btnImgCashCat.Image.Source = ImageHelper.ToBitmapSource(_Labels.Labels.AddImg_Img);
        }
        private void btnImgCat_Click(object sender, System.Windows.RoutedEventArgs e)
        {
             try
            {             
    var filename = FileHelper.GetFileName("Image Files(*.BMP;*.JPG;*.PNG)|*.BMP;*.JPG;*.PNG|All files (*.*)|*.*",1);
                if (!filename.IsNullOrEmpties() && System.IO.File.Exists(filename))
                {
                var _imageArray = System.IO.File.ReadAllBytes(filename);
         // The file bytes are shrunk by ImageHelper.ReduceImage before being stored on the model
         // and displayed. An empty or missing file name leaves the current image untouched.
         _imageArray = ImageHelper.ReduceImage(_imageArray, 0.75, 102400);

                    _currModel.Image = _imageArray;
                    _btnImgCashCat.Image.Source = ImageHelper.ToBitmapSource(_imageArray);
                }
            }
            catch (Exception ex)
            {
    // Read or conversion errors are logged and swallowed, leaving the previous image in place.
    Logger.Error(ex);
    }
        }
        #endregion
    }
}
