/*
 * Part of the supplier invoice page: it builds the toolbar, checks the document before it is kept,
 * and runs the small dialogs used while editing lines. Validate reads the header controls and the
 * line and meat-control grids, copies the grid contents into _currModel and stops at the first
 * rule that fails, with a popup. A price dialog collects a price, a quantity and discounts, and
 * its text boxes update each other through shared fields while it is open. Other handlers take a
 * new document code from a numeration, build filters from the combo texts, or open the packing
 * slip or item behind the selected line and copy the saved result back into that line.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using Client.Services;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel.Numerations.Response;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using CR_ClientManagerService;
using System.Linq.Expressions;
using Common.Model.View;
using SolteRel.Utility;
using System.Windows.Media.Animation;
using Common.Helper.Extention;
using System.Runtime.CompilerServices;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_SuppInvoice.xaml
    /// </summary>
    public partial class Wizard_SuppInvoice : PageAncestralHeaderDetail, IDestinazioneLetturaIa
    {
        /// <summary>
        /// Adds the page's toolbar buttons to the given panel in display order and wires each one
        /// to its click handler.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            #region Buttons

            _btnSave = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Save, NerpLabels._Labels.Labels.Save_Img, ButtonDictionary.Big, ImageDictionary.Small, LabelDictionary.Small);
            _btnSave.Click += save_Click;

            // Save, Delete and Confirm each have their visibility bound one way to
            // _currModel.Confirmed through BindConvBoolToVisibility(true), so they show or hide as
            // the document's confirmed state changes. Export, LoadLines, GenItemList,
            // CheckAddCost, SetDiscountRows and Close have no such binding.
            CiD.AddBinding(_btnSave, nameof(DocumentsModel.Confirmed), Button.VisibilityProperty, _currModel, BindingMode.OneWay,
                new BindConvBoolToVisibility(true));

            _btnDelete = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Delete, NerpLabels._Labels.Labels.Delete_Img, ButtonDictionary.Big, ImageDictionary.Small, LabelDictionary.Small);
            _btnDelete.Click += delete_Click;

            CiD.AddBinding(_btnDelete, nameof(DocumentsModel.Confirmed), Button.VisibilityProperty, _currModel, BindingMode.OneWay,
                new BindConvBoolToVisibility(true));

            _btnReport = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img, ButtonDictionary.Big, ImageDictionary.Small, LabelDictionary.Small);
            _btnReport.Click += export_Click;

            _btnConfirm = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Confirm, NerpLabels._Labels.Labels.Confirm_Img, ButtonDictionary.Big, ImageDictionary.Small, LabelDictionary.Small);
            _btnConfirm.Click += btnConferm_Click;

            CiD.AddBinding(_btnConfirm, nameof(DocumentsModel.Confirmed), Button.VisibilityProperty, _currModel, BindingMode.OneWay,
                new BindConvBoolToVisibility(true));

            _btnLoadChoice = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.LoadLines, NerpLabels._Labels.Labels.LoadDocLine_Img, ButtonDictionary.Big, ImageDictionary.Small, LabelDictionary.Small);
            _btnLoadChoice.Click += btnLoadChoice_Click;
            _btnGenItemList = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.GenItemList, NerpLabels._Labels.Labels.GenItemList_Img, ButtonDictionary.Big, ImageDictionary.Small, LabelDictionary.Small);
            _btnGenItemList.Click += btnGenItemList_Click; 
            _btnCheckAdditionalCost = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.CheckAddCost, NerpLabels._Labels.Labels.CheckAddCost_Img, ButtonDictionary.Big, ImageDictionary.Small, LabelDictionary.Small);
            _btnCheckAdditionalCost.Click += btnCheckAddCost_Click;
            _btnSetDiscount = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.SetDiscountRows, NerpLabels._Labels.Labels.SetDiscountRows_Img, ButtonDictionary.Big, ImageDictionary.Small, LabelDictionary.Small);
            _btnSetDiscount.Click += btnSetDiscount_Click;

            _btnClose = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Close, NerpLabels._Labels.Labels.Close_Img, ButtonDictionary.Big, ImageDictionary.Small, LabelDictionary.Small);
            _btnClose.Click += _btnClose_Click;


            #endregion
        }

        /// <summary>
        /// Checks the document before it is kept and returns false at the first failure after
        /// showing a popup for it. On success it leaves _currModel holding the edit stamp, the grid
        /// lines and the meat controls. Any exception is logged and also gives false.
        /// </summary>
        public bool Validate()
        {
            try
            {
                // The filters on both grids are cleared before any check runs.
                _dtgLine.ClearFilter();
                _dtgMeatControls.ClearFilter();

                // The header checks run in a fixed order (code, date, warehouse, supplier, payment
                // type, total), and only the first failing one is reported. A combo whose selected
                // value is null or converts to 0 counts as empty.
                if (_currModel.DocumentCode.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.DocumentCodeNotValid, null, TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                    return false;
                }
                if (!_dtpDate.SelectedDate.HasValue)
                {
                    new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.DocumentDateNotValid, null, TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                    return false;
                }
                if (_cmbWarehouse.SelectedValue == null || _cmbWarehouse.SelectedValue.ToInt() == 0)
                {
                    new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.WarehouseNotValid, null, TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                    return false;
                }
                if (_cmbSupplier.SelectedValue == null || _cmbSupplier.SelectedValue.ToInt() == 0)
                {
                    new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.SupplierNotValid, null, TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                    return false;
                }
                if (_cmbPaimentType.SelectedValue == null || _cmbPaimentType.SelectedValue.ToInt() == 0)
                {
                    new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.PaymentTypeNotValid, null, TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                    return false;
                }
                // Only a total of exactly zero is rejected here; a negative total passes this
                // check.
                if (_currModel.Total == 0)
                {
                    new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.TotalIsNull, null, TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                    return false;
                }

                // The user, the date and the line list are written to the model before the lines
                // are checked. A line that fails below still leaves these values in _currModel.
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                _currModel.DocLinesModel = _dtgLine.ItemsSource.Cast<DocumentLinesModel>().ToList();

                foreach (DocumentLinesModel currModelDocLinesModel in _currModel.DocLinesModel)
                {
                    // Every line needs a quantity above zero, except add-on cost and note lines,
                    // which may have zero or a negative quantity. A line with quantity 0 of type
                    // None is rejected here, before the switch is reached.
                    if(currModelDocLinesModel.Quantity <= 0 && 
                        currModelDocLinesModel.DocLineType != DocumentLineType.AddOnCost &&
                        currModelDocLinesModel.DocLineType != DocumentLineType.Note)
                    {
                        new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.QuantityNotValid, null,
                            TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                        return false;
                    }
                    // Per-type rules: plain (None) and Additional lines need both an item id and
                    // an item reference id other than null and 0. Ddt, PackingSlip, Order and
                    // AddOnCost lines need nothing more. A Note needs a reference code. Any other
                    // type is rejected.
                    switch (currModelDocLinesModel.DocLineType)
                    {
                        case DocumentLineType.None:
                        case DocumentLineType.Additional:
                            if (currModelDocLinesModel.ItemId == null ||
                                currModelDocLinesModel.ItemId == 0 ||
                                currModelDocLinesModel.ItemReferenceId == null ||
                                currModelDocLinesModel.ItemReferenceId == 0)
                            {
                                new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.ItemNotValid, null,
                                    TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                                return false;
                            }

                            break;
                        case DocumentLineType.Ddt:
                        case DocumentLineType.PackingSlip:
                        case DocumentLineType.Order:
                            break;
                        case DocumentLineType.Note:
                            if (currModelDocLinesModel._referenceCode.IsNullOrEmpties())
                            {
                                new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.DocLineNotValid, null,
                                    TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                                return false;
                            }
                            break;
                        case DocumentLineType.AddOnCost:
                            break;
                        default:
                            new PopUp(TypePopUp.message, NerpLabels._Labels.Labels.DocLineNotValid, null,
                                TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();
                            return false;
                    }
                    
                }
                // The meat controls are copied only when every line has passed, so on a failed
                // check the model keeps its previous meat controls.
                _currModel.MeatControls = _dtgMeatControls.ItemsSource.Cast<MeatControlModel>().ToList();
                
                
                return true;
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                return false;
            }
        }
        #region NUOVA FUNZIONE DI IMPORT
        /// <summary>
        /// Shows a blocking dialog that starts from basePrice and a quantity of 1, and returns the
        /// discounts typed in it as one text expression, or null if the dialog is not confirmed.
        /// The dialog's text boxes are kept in page fields so the focus and text-changed handlers
        /// below can read them.
        /// </summary>
        private string calculateUnitPrice(double basePrice)
        {
            var pop = new PopUp(TypePopUp.custom, NerpLabels._Labels.Labels.CalculateUnitPrice, this,
                TextBlockDictionary.XSmall, LabelDictionary.Count, WindowsDictionary.Small);
            // The price and discount boxes are created before the price text is set, so the
            // text-changed handler already finds every field when setting the price fires it.
            _unitPrice = CiD.AddTextBox(pop.ControlWrapPanel, NerpLabels._Labels.Labels.UnitPrice, TextBoxDictionary.Small, LabelDictionary.Big);
            _unitPrice.LostFocus += unitPrice_LostFocus;
            _unitPrice.TextChanged += updateDiscountPrice;
            _quantity = CiD.AddTextBox(pop.ControlWrapPanel, NerpLabels._Labels.Labels.Quantity, TextBoxDictionary.Small, LabelDictionary.Big);
            _quantity.TextChanged += updateDiscountPrice;
            _quantity.Text = "1";

            _discountPerc1 = CiD.AddTextBox(pop.ControlWrapPanel, NerpLabels._Labels.Labels.Discount + " 1", TextBoxDictionary.Small, LabelDictionary.Big);
            _discountPerc1.LostFocus += discount_LostFocus;
            _discountPerc1.TextChanged += updateDiscountPrice;
            _discountPerc2 = CiD.AddTextBox(pop.ControlWrapPanel, NerpLabels._Labels.Labels.Discount + " 2", TextBoxDictionary.Small, LabelDictionary.Big);
            _discountPerc2.LostFocus += discount_LostFocus;
            _discountPerc2.TextChanged += updateDiscountPrice;
            _discountPerc3 = CiD.AddTextBox(pop.ControlWrapPanel, NerpLabels._Labels.Labels.Discount + " 3", TextBoxDictionary.Small, LabelDictionary.Big);
            _discountPerc3.LostFocus += discount_LostFocus;
            _discountPerc3.TextChanged += updateDiscountPrice;
            _discountVal = CiD.AddTextBox(pop.ControlWrapPanel, NerpLabels._Labels.Labels.Discount + " " + NerpLabels._Labels.Labels.Value, TextBoxDictionary.Small, LabelDictionary.Big);
            // The value discount uses the currency rounding handler and not the percentage one,
            // because it is an amount.
            _discountVal.LostFocus += unitPrice_LostFocus;
            _discountVal.TextChanged += updateDiscountPrice;
            _finalPrice = CiD.AddTextBox(pop.ControlWrapPanel, NerpLabels._Labels.Labels.PriceDiscount, TextBoxDictionary.Small, LabelDictionary.Big);
            // The discounted price is computed by updateDiscountPrice and is read-only here.
            _finalPrice.IsEnabled = false;

            // The price is selected whole so that typing replaces it.
            _unitPrice.Text = string.Format(Common.StringFormat.LR_StringFormat.Currency, basePrice);
            _unitPrice.Focus();
            _unitPrice.Select(0, _unitPrice.Text.Length);

            // ShowEx blocks until the popup closes, because the fields are read right after it;
            // a popup not answered Yes returns null. The final price box is shown only and is not
            // returned.
            if (!pop.ShowEx()) return null;
            // Each field that parses adds a part: percentages keep a "%" sign and the value
            // discount is added as a bare number, all joined with "+". With 10, 5, an empty third
            // field and a value of 3, the result is "10%+5%+3".
            string discount = "";
            double d;
            if (double.TryParse(_discountPerc1.Text.Replace("%", "").Trim(), NumberStyles.Currency, null, out d)) discount = d.ToString() + "%";
            if (double.TryParse(_discountPerc2.Text.Replace("%", "").Trim(), NumberStyles.Currency, null, out d)) discount = discount + "+" + d.ToString() + "%";
            if (double.TryParse(_discountPerc3.Text.Replace("%", "").Trim(), NumberStyles.Currency, null, out d)) discount = discount + "+" + d.ToString() + "%";
            // If the first fields are empty, the text starts with "+" (for example "+5%"), and the
            // loop strips it to "5%". When nothing parses, the result is an empty string.
            if (double.TryParse(_discountVal.Text.Replace("€", "").Trim(), NumberStyles.Currency, null, out d)) discount = discount + "+" + d.ToString();
            while (discount.StartsWith("+")) discount = discount.Substring(1);
            return discount;
        }

        /// <summary>
        /// Used for both the price box and the value-discount box. Text that parses as currency in
        /// the current culture is rewritten in the shared currency format.
        /// </summary>
        private void unitPrice_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            double value;
            if (textBox != null && !string.IsNullOrEmpty(textBox.Text) && double.TryParse(textBox.Text, NumberStyles.Currency, null, out value))
            {
                // Text that is not a number is left as typed;
                // the typed value is rounded to two decimals before it is formatted back.
                value = Math.Round(value, 2);
                textBox.Text = string.Format(Common.StringFormat.LR_StringFormat.Currency, value);
            }
        }

        /// <summary>
        /// Rewrites a percentage box as a number rounded to two decimals followed by " %". The
        /// culture's percent symbol is removed before parsing, so 12.345% becomes 12.35 %. Text
        /// that does not parse is left alone.
        /// </summary>
        private void discount_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
            {
                double value;
                if (!double.TryParse(textBox.Text.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, ""),
                    NumberStyles.Any, null, out value)) return;
                value = Math.Round(value, 2);
                textBox.Text = value.ToString() + " %";
            }
        }

        /// <summary>
        /// Runs on every text change of the price, quantity and discount boxes and refreshes the
        /// read-only final price. Nothing is updated until both price and quantity parse.
        /// </summary>
        private void updateDiscountPrice(object sender, RoutedEventArgs e)
        {
            double v, q;
            if (double.TryParse(_unitPrice.Text, NumberStyles.Currency, null, out v) && double.TryParse(_quantity.Text, out q))
            {
                // The typed price is divided by the quantity, so the result is a price for one
                // unit.
                v = v / q;
                double d, d1;
                // Discounts cascade, each applied to the already discounted price: 100 with 10%
                // and 5% gives 100 × 0.90 × 0.95 = 85.50, not 85. Each discount is read on its
                // own, so a field that does not parse is skipped without ignoring the others.
                if (double.TryParse(_discountPerc1.Text.Replace("%", ""), out d))
                {
                    v *= 1 - d / 100;
                }
                if (double.TryParse(_discountPerc2.Text.Replace("%", ""), out d1))
                {
                    v *= 1 - d1 / 100;
                }
                if (double.TryParse(_discountPerc3.Text.Replace("%", ""), out d))
                {
                    v *= 1 - d / 100;
                }
                // The value discount is spread over the quantity as well. With price 100, quantity
                // 2, discount 1 of 10% and value 5, the result is 50 × 0.90 = 45, then 45 − 2.5 =
                // 42.50.
                if (double.TryParse(_discountVal.Text, NumberStyles.Currency, null, out d)) v -= d / q;
                _finalPrice.Text = string.Format(Common.StringFormat.LR_StringFormat.Currency, v);
            }
        }
        #endregion

        /// <summary>
        /// Assigns a new document code from a numeration the user picks. This is done only while
        /// the document is not confirmed; on a confirmed document the click does nothing.
        /// </summary>
        private void btnTakeCodeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_currModel.Confirmed)
                {
                    // Only document numerations that are not closed are offered.
                    GetNumerationsResponse numlistRes = _service.GetItemPrefix(
                        new NumerationsFilter(NumerationType.Document, "", "", null, false, false)
                        {
                            Closed = false
                        }
                    );
                    if (numlistRes.Result)
                    {
                        PopUp pop = new PopUp(TypePopUp.custom, NerpLabels._Labels.Labels.ChooseNumeration, null, TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small);
                        ComboBox _cmbNumerations = CiD.AddComboBox(CiD.AddStackPanel(pop.ControlWrapPanel, StackPanelDictionary.Front, false),
                            NerpLabels._Labels.Labels.Numerations, LabelDictionary.VeryBig, ComboboxDictionary.Big);

                        // The combo shows each numeration's PrefixSuffix and uses its ID as the
                        // value, but the whole selected NumerationsModel is what is sent to take
                        // the number.
                        CiD.AddSource(_cmbNumerations, numlistRes.NumerationsModels, nameof(NumerationsModel.ID), "PrefixSuffix");
                        pop.ShowEx();
                        // Answering No, closing the popup or making no choice leaves the code
                        // untouched and takes no number.
                        if (pop.DialogResult != true || _cmbNumerations.SelectedValue == null || _cmbNumerations.SelectedItem == null)
                            return;
                        TakeNumerationResponse takeNumerationResponse = _service.TakeNewItemCode(_cmbNumerations.SelectedItem as NumerationsModel);

                        if (takeNumerationResponse.Result)
                        {
                            // The code and the numeration id are set together so the document
                            // keeps which numeration produced its code. DataChanged then notifies
                            // the bindings of the change.
                            _currModel.DocumentCode = takeNumerationResponse.NumerationsModel.GetNumerationCode();
                            _currModel.NumerationID = takeNumerationResponse.NumerationsModel.ID;
                            _currModel.DataChanged();
                        }
                        else
                        {
                            // This popup covers a failure to take the number; the one below covers
                            // a failure to load the numerations list.
                            new PopUp(TypePopUp.error, NerpLabels._Labels.Labels.GetInfoError, null, TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();

                        }
                    }
                    else
                    {
                        new PopUp(TypePopUp.error, NerpLabels._Labels.Labels.GetInfoError, null, TextBlockDictionary.Empty, LabelDictionary.Count, WindowsDictionary.Small).ShowEx();

                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

      
        /// <summary>
        /// Builds a warehouse filter from the text shown in the warehouse combo, not its selected
        /// value. If the combo does not exist yet, the default filter is returned.
        /// </summary>
        private WarehouseFilter getFilterWarehouse()
        {
            WarehouseFilter warehouseFilter = new WarehouseFilter(false, false);
            if (_cmbWarehouse != null)
            {
                warehouseFilter.Warehouse = _cmbWarehouse.Text;
            }
            return warehouseFilter;
        }

        /// <summary>
        /// Same as the warehouse filter, but matches the supplier combo's text against Society.
        /// Before the combo exists, the filter keeps the empty society it was built with.
        /// </summary>
        private SuppliersFilter getFilterSuppliers()
        {
            SuppliersFilter warehouseFilter = new SuppliersFilter("");
            if (_cmbSupplier != null)
            {
                warehouseFilter.Society = _cmbSupplier.Text;
            }
            return warehouseFilter;
        }
        //quando viene premuto il tasto zoom si ha sia la possibilità di aggiungere elementi
        //che di effettuarne la modifica nella cell della riga
        private void _zoomBtn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection nothing happens. The new-row placeholder and rows that are not
                // document lines fall back to zoomNewItem.
                if (_dtgLine.SelectedItem != null)
                {
                    if (_dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                    {
                        var selectedRow = _dtgLine.SelectedItem as DocumentLinesModel;

                        if (selectedRow != null)
                        {
                            // For a packing-slip line, the referenced document is opened in its
                            // own wizard dialog. After the dialog closes it is loaded again, so
                            // the line's totals and the header reflect any change made in the
                            // dialog.
                            if (selectedRow._isPackingSlip)
                            {
                                ShowWindowsAsDialog(typeof(Wizard_SuppPackingSlip), "Wizard_SuppPackingSlip_Dialog", WindowsDictionary.VeryMedium,
                                new object[]
                                {
                                    _service.GetDocument(selectedRow.DocumentRef.ID).DocumentModel,
                                    selectedRow.DocumentRef.DocumentCode,
                                    NerpLabels._Labels.Labels.SuppPackingSlip_Img.ToBitmap(),
                                    _client,
                                    _service
                                });
                                // The totals without and with VAT are copied from the reloaded
                                // document before updateHeader recomputes the header from the
                                // lines.
                                selectedRow.DocumentRef = _service.GetDocument(selectedRow.DocumentRef.ID, false).DocumentModel;
                                selectedRow.TotalLineNoVat = selectedRow.DocumentRef.TotalNoVat;
                                selectedRow.TotalLineVat = selectedRow.DocumentRef.Total;
                                selectedRow.DataChanged();
                                updateHeader();
                                return;
                            }

                            // A line that is neither a packing slip nor an item gets no action.
                            if (selectedRow._isItem)
                            {
                                if (_dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                                {
                                    var dataRow = _dtgLine.SelectedItem as DocumentLinesModel;

                                    if (dataRow != null)
                                    {
                                        // An item line with no item id yet opens zoomNewItem, so
                                        // that an item can be chosen or created.
                                        long? itemId = dataRow.ItemId;
                                        if (itemId != null)
                                        {
                                            var item = _service.GetItem(itemId.Value, new ItemsFilter(false, false, true)).ItemModel;

                                            if (item != null)
                                            {
                                                _Items.Wizard.Wizard_Item wizard = new _Items.Wizard.Wizard_Item(item, item.ItemCode + " - " + item.ShortDescription, _client, _service);
                                                PageWizard wizShow = new PageWizard(this, wizard, NerpLabels._Labels.Labels.Items,
                                                    NerpLabels._Labels.Labels.Items_Img.ToBitmap(), SolteRel.Utility.UtilityModules.CanSave,
                                                    false, WindowsDictionary.MediumVerySmall);
                                                // The item is saved to the service only when the
                                                // wizard is confirmed and returns its model. If no
                                                // model comes back, the same save error popup is
                                                // shown as for a failed save.
                                                if (wizShow.ShowDialog().Value)
                                                {
                                                    if (wizShow.TryGetModel(out item))
                                                    {
                                                        var updePackResponses = _service.AddOrUpdateItem(item);
                                                        if (updePackResponses.Result)
                                                        {
                                                            // After the save, the line is refreshed from the
                                                            // item's view, updating its description, id, code
                                                            // and sell price (the price only when one is set).
                                                            var itemModel = _service.GetViewItem(item.ID);
                                                            if (itemModel != null)
                                                            {
                                                                dataRow.Description = itemModel.Description; ;
                                                                dataRow.ItemId = itemModel.ID;
                                                                dataRow.ItemCode = itemModel.ItemCode;
                                                                if (itemModel.Price != null)
                                                                {
                                                                    dataRow._sellPrice = itemModel.Price.Value;
                                                                }
                                                                // VAT is copied and the line recalculated only while
                                                                // the document is neither confirmed nor closed, so
                                                                // confirmed documents keep their amounts.
                                                                if (!_currModel.Confirmed && !_currModel.Closed)
                                                                {
                                                                    if (itemModel.VatValue != null)
                                                                        dataRow.VatValue = itemModel.VatValue.Value;

                                                                    updateRow();
                                                                }
                                                            }
                                                            // DataChanged is raised after any successful save,
                                                            // even when the item view could not be loaded.
                                                            dataRow.DataChanged();
                                                        }
                                                        else
                                                        {
                                                            PopUp popSave = new PopUp(TypePopUp.error, NerpLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary.XSmall);
                                                            popSave.ShowEx();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        PopUp popSave = new PopUp(TypePopUp.error, NerpLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary.XSmall);
                                                        popSave.ShowEx();
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            zoomNewItem();

                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            zoomNewItem();
                        }
                    }
                    else
                    {
                        zoomNewItem();
                    }
                }
            }
            catch
                (Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }
}
