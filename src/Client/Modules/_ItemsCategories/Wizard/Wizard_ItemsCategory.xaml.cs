/*
 * Builds and reads back a single-page wizard that edits one items category in place. Drawing
 * creates the controls on a General tab and fills them from the model passed to the constructor.
 * Kitchen categories also get a printer picker, a skip-print checkbox and the half-and-half and
 * format-group override combos; for other types these fields stay null. Validate copies the
 * control values back into the same model object, stamps the user and time, and hands the model
 * over as ModelResult. The image button handlers change the model's Image at once, independently
 * of Validate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Client.Modules._Items.Wizard;
using Client.Services;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using NerpLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Wizard;
using Xceed.Wpf.Toolkit;

namespace Client.Modules._ItemsCategories.Wizard;

/// <summary>
/// Interaction logic for Wizard_ItemsCategory.xaml
/// </summary>
public partial class Wizard_ItemsCategory : AncestralStepWizard
{
    private TextBox _txtCategory;
    private TextBox _txtDescription;
    private TextBox _txtCategoryAlias;
    private ComboBox _cmbMainCategory;
    private CheckBox _ckhIsSubCategory;
    private ColorPicker _cpkColor;
    // Printer picker — only rendered for CategoryType == Kitchen.
    private ComboBox _cmbPrinter;
    /// <summary>
    /// Holds the stored printer id when that printer is not among the enabled ones, so Validate can
    /// write it back when the combo has no selection; it is set only in Drawing and is otherwise
    /// null.
    /// </summary>
    private long? _unlistedPrinterId;
    // "Do not print in kitchen" toggle.
    // Only rendered for CategoryType == Kitchen (same gating as _cmbPrinter).
    private CheckBox _ckhSkipKitchenPrint;
    // Per-category Allow Half (H&H) override. Tri-state:
    // Inherit, Yes (force on), No (force off).
    private ComboBox _cmbAllowHalf;
    // Per-category UseFormats override. Long selection, read on save.
    private ComboBox _cmbUseFormats;
    /// <summary>
    /// The same instance given to the base constructor; Validate and the image handlers edit it
    /// directly rather than a copy.
    /// </summary>
    private ItemsCategoryModel _currModel;
    private ItemsCategoryModel[] _mainItemsCategories;
    private TabItem _tabGeneral;

    private Service _service;
    private ButtonCust _btnImgCategory;

    /// <summary>
    /// Only stores references; every control field stays null until Drawing runs, and both
    /// AfterLoad and Validate dereference _txtCategory.
    /// </summary>
    public Wizard_ItemsCategory(Service service, ItemsCategoryModel itemsCategoryModel, string title,
        ItemsCategoryModel[] mainCategories) : base(itemsCategoryModel, title)
    {
        InitializeComponent();

        _service = service;
        _currModel = itemsCategoryModel;
        _mainItemsCategories = mainCategories;
    }

    protected override void AfterLoad(object sender, EventArgs e)
    {
        base.AfterLoad(sender, e);

        // _txtCategory is created in Drawing, so this focuses the category name box built there.
        _txtCategory.Focus();
    }

    protected override void Drawing()
    {
        _tab = CiD.AddTabControl(null, TabControlDictionary.MenuTabPageMain);
        Content = _tab;

        _tabGeneral = CiD.AddTabItem(_tab, Labels.General, TabItemDictionary.MenuTabPageMain);
        var panel = CiD.AddStackPanel(_tabGeneral, StackPanelDictionary.Container);

        var wrapPanel = CiD.AddWrapPanel(panel, WrapPanelDictionary.WizardAdd);
        _txtCategory = CiD.AddTextBox(wrapPanel, Labels.ItemsCategories, TextBoxDictionary.CustomerData,
            LabelDictionary.CustomerData);
        _txtDescription = CiD.AddTextBox(wrapPanel, Labels.Description, TextBoxDictionary.CustomerData,
            LabelDictionary.CustomerData);
        _ckhIsSubCategory = CiD.AddCheckBox(wrapPanel, Labels.IsSubCategory, LabelDictionary.CustomerData,
            CheckBoxDictionary.CustomerData, true, false, false);
        _cmbMainCategory = CiD.AddComboBox(wrapPanel, Labels.MainCategory, LabelDictionary.CustomerData,
            ComboboxDictionary.CustomerData);
        _txtCategoryAlias = CiD.AddTextBox(wrapPanel, Labels.ImportAlias, TextBoxDictionary.CustomerData,
            LabelDictionary.CustomerData);
        _cpkColor = CiD.AddColorPicker(wrapPanel, Labels.Color, ColorPickerDictionary.CustomerData,
            "", LabelDictionary.CustomerData);

        // Kitchen-only controls; Validate null-checks each one, so for other category types the
        // matching model fields keep their stored values.
        if (_currModel.CategoryType == CategoryType.Kitchen)
        {
            _cmbPrinter = CiD.AddComboBox(wrapPanel, Labels.KitchenPrinter, LabelDictionary.CustomerData,
                ComboboxDictionary.CustomerData);
            // The `?? []` turns a null service result into an empty source, which leaves the combo
            // with no selection.
            var printers = _service.GetRestaurantPrinters(new RestaurantPrintersFilter("", null, false, true) { Enabled = true }) ?? [];
            CiD.AddSource(_cmbPrinter, printers, "ID", "Printer");
            // If the stored printer is not among the enabled ones, no item is selected and saving
            // keeps the stored printer.
            _cmbPrinter.SelectedValue = _currModel.PrinterId;
            // Example: stored printer 7 with enabled printers 3 and 5 gives no selection, so
            // _unlistedPrinterId becomes 7; a null stored printer leaves it null.
            if (_cmbPrinter.SelectedValue == null)
                _unlistedPrinterId = _currModel.PrinterId;

            _ckhSkipKitchenPrint = CiD.AddCheckBox(wrapPanel, Labels.SkipKitchenPrint,
                LabelDictionary.CustomerData, CheckBoxDictionary.CustomerData, true, false, false);
            _ckhSkipKitchenPrint.IsChecked = _currModel.SkipKitchenPrint;

            // Half & Half tri-state — Inherit / Yes / No.
            _cmbAllowHalf = CiD.AddComboBox(wrapPanel, Labels.HalfAndHalf,
                LabelDictionary.CustomerData, ComboboxDictionary.WizardAdd);
            CiD.AddSource(_cmbAllowHalf, HalfOption.Options(Labels.HalfInheritFromParent), "Code", "Text");
            // A null AllowHalf selects the Inherit entry (-1), true selects 1 and false selects 0.
            _cmbAllowHalf.SelectedValue = HalfOption.CodeOf(_currModel.AllowHalf);

            // Format-group override, built from the existing restaurant formats.
            _cmbUseFormats = CiD.AddComboBox(wrapPanel, Labels.RestaurantFormatUse,
                LabelDictionary.CustomerData, ComboboxDictionary.WizardAdd);
            // The source holds Inherit (-1) and None (0) first, then one entry per format GroupId,
            // ordered by group name.
            CiD.AddSource(_cmbUseFormats,
                FormatGroupOption.Options(Labels.FormatsInheritFromParent,
                         _service.GetRestaurantFormats(new RestaurantFormatsFilter(null, false, true))),
                "Code", "Text");
            // A null FormatGroupId selects Inherit (-1); any stored id selects the matching group
            // entry if that group exists.
            _cmbUseFormats.SelectedValue = FormatGroupOption.CodeOf(_currModel.FormatGroupId);
        }

        CiD.AddSource(_cmbMainCategory, _mainItemsCategories, "ID", "Category");
        _btnImgCategory = CiD.AddButton(panel, Labels.AddImg_Img, ButtonDictionary.CustomerData,
            ImageDictionary.CategoryImages);
        _btnImgCategory.MouseDoubleClick += btnImgCategory_Click;
        _btnImgCategory.PreviewMouseRightButtonUp += btnImgCategory_PreviewMouseRightButtonUp;

        var hasSubCategory = (_currModel.SubCategories?.Length ?? 0) > 0;
        // Example: a saved category with two sub-categories gets a disabled checkbox, so it cannot
        // become a sub-category itself; a new row (ID 0) is always editable.
        _ckhIsSubCategory.IsEnabled = (_currModel.ID == 0) || !hasSubCategory;
        // The handlers are attached before IsChecked is set below, so loading a checked model
        // enables the main-category combo through the Checked event.
        _ckhIsSubCategory.Checked += (s, e) => updateMainCategoryEnabled();
        _ckhIsSubCategory.Unchecked += (s, e) => updateMainCategoryEnabled();

        _txtCategory.Text = _currModel.Category;
        _txtDescription.Text = _currModel.Description;
        _ckhIsSubCategory.IsChecked = _currModel.IsSubCategory;
        _cmbMainCategory.SelectedValue = _currModel.MainCategory;
        // Called explicitly because setting an unchecked value may raise no event, and the combo
        // state must still match the checkbox.
        updateMainCategoryEnabled();
        _txtCategoryAlias.Text = _currModel.ImportAlias;
        // With no stored image the button keeps its default picture.
        if (!_currModel.Image.IsNullOrEmpty())
            _btnImgCategory.Image.Source = _currModel.Image.ToBitmapImage();
        if (!_currModel.Color.IsNullOrEmpties())
            _cpkColor.SelectedColor =
                (Color)ColorConverter.ConvertFromString(_currModel.Color);
    }

    // The main category can only be picked for rows marked as sub-category.
    private void updateMainCategoryEnabled()
    {
        // New and saved rows alike get a main category picked here when marked as sub-category.
        _cmbMainCategory.IsEnabled = _ckhIsSubCategory.IsChecked == true;
    }

    /// <summary>
    /// Right-click clears the image on the model immediately and restores the placeholder picture.
    /// </summary>
    private void btnImgCategory_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        _currModel.Image = null;
        _btnImgCategory.Image.Source = Labels.AddImg_Img.ToBitmapSource();
    }

    /// <summary>
    /// Double-click picks a file, shrinks it with ReduceImage and stores the bytes in the model;
    /// any exception is logged, and the model is left unchanged if it fails before the assignment.
    /// </summary>
    private void btnImgCategory_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var image = FileHelper.GetFileName("Image Files(*.BMP;*.JPG;*.PNG)|*.BMP;*.JPG;*.PNG|All files (*.*)|*.*");
            if (!image.IsNullOrEmpties() && System.IO.File.Exists(image))
            {
                var bytes = System.IO.File.ReadAllBytes(image);
                bytes = bytes.ReduceImage();
                _currModel.Image = bytes;
                _btnImgCategory.Image.Source = bytes.ToBitmapSource();
            }
        }
        catch (Exception exception)
        {
            Logger.Error(exception);
        }
    }

    public override AncestralStepWizard GetNextStepPage()
    {
        // Single-step wizard: there is no next page.
        return null;
    }

    public override AncestralStepWizard GetPreviousStepPage()
    {
        // There is no previous page either.
        return null;
    }

    public override bool Validate()
    {
        // An empty name shows an alert and returns false before any field is copied to the model.
        if (string.IsNullOrEmpty(_txtCategory.Text))
        {
            new PopUp(TypePopUp.Alert, Labels.CategoryNameNotValid,
                    null, TextBlockDictionary.Title, LabelDictionary.Container, WindowsDictionary.PopUp)
                .ShowEx();
            return false;
        }

        _currModel.Category = _txtCategory.Text;
        _currModel.Description = _txtDescription.Text;
        _currModel.ImportAlias = _txtCategoryAlias.Text;
        // Becomes null when no color is chosen.
        _currModel.Color = _cpkColor.SelectedColor.HasValue
            ? ColorHelper.gexHexColor(_cpkColor.SelectedColor.Value.B, _cpkColor.SelectedColor.Value.G,
                _cpkColor.SelectedColor.Value.R)
            : null;
        // With nothing selected this falls back to _unlistedPrinterId; for example an unlisted
        // stored 7 is saved back as 7, while choosing printer 3 saves 3.
        if (_cmbPrinter != null) _currModel.PrinterId = _cmbPrinter.SelectedValue.ToLongOrNull() ?? _unlistedPrinterId;
        if (_ckhSkipKitchenPrint != null) _currModel.SkipKitchenPrint = _ckhSkipKitchenPrint.IsChecked == true;
        // ValueOf turns the Inherit code back into null, so an inheriting category stores null
        // rather than -1.
        if (_cmbAllowHalf    != null) _currModel.AllowHalf    = HalfOption.ValueOf(_cmbAllowHalf.SelectedValue);
        // Code 0 is kept as 0, meaning no formats, while -1 becomes null.
        if (_cmbUseFormats   != null) _currModel.FormatGroupId = FormatGroupOption.ValueOf(_cmbUseFormats.SelectedValue);

        _currModel.IsSubCategory = _ckhIsSubCategory.IsChecked == true;
        // Read whatever the checkbox state is; an empty selection becomes null.
        _currModel.MainCategory = _cmbMainCategory.SelectedValue.ToLongOrNull();

        // Stamps the current user and the local time on every successful save.
        _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
        _currModel.UpdateDate = DateTime.Now;

        // Returns the same edited instance and flags the owning page wizard to refresh its view.
        ModelResult = _currModel;
        ((PageWizard)PageWizard).RefreshView = true;

        return true;
    }
}
