/*
 * Edits the lines of a supplier invoice in a grid. Each line's type decides which columns can be
 * edited, and a code typed into a line, or chosen in a search dialog, fills the line from a
 * supplier item reference or from open account-payable documents. Item lines are filled by
 * updateLineFromItem and packing-slip lines by updateLineFromSuppPackingSlip, and both finish by
 * raising DataChanged. updateRow rounds and clamps quantity, price and VAT, derives the totals and
 * negates them for deduction types. When an item has no reference for the current supplier, the
 * user can create one through a popup. _lastDocLineType carries the type chosen on one row over to
 * the next new row.
 */
using Client.Services;
using ClientModule.CS_ObjectProviders.Discovery;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Internal;
using Common.Model.View;
using Microsoft.Win32;
using CR_ClientManagerService;
using SolteRel.Utility;
using NerpLabels._Labels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Client.Modules._Items.Wizard;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.Service.ServiceHelper;

namespace Client.Modules._Documents.Wizard
{
    public partial class Wizard_SuppInvoice : PageAncestralHeaderDetail, IDestinazioneLetturaIa
    {

        /// <summary>
        /// Opens the item wizard to create a new item and saves it through AddOrUpdateItem. If the
        /// save succeeds, the selected grid line is filled from the new item's reference for the
        /// invoice supplier. If the item has no reference for that supplier, the line is left
        /// unchanged. Exceptions are logged, not shown to the user.
        /// </summary>
        private void zoomNewItem()
        {
            try
            {
                ItemModel item;
                var wizardItem = new Wizard_Item(new ItemModel(), Labels.NewItem, _client, _service);
                var w = new PageWizard(this, wizardItem, Labels.Items, Labels.Items_Img,
                    UtilityModules.CanSave, false);

                // TryGetModel runs only after the dialog was confirmed, so a cancelled wizard
                // neither saves nor touches the line.
                if (w.ShowDialog().Value && w.TryGetModel(out item))
                {
                    var res = _service.AddOrUpdateItem(item);
                    if (!res.Result)
                    {
                        new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this).ShowEx();
                    }
                    else
                    {
                        var line = _dtgLine.SelectedItem as DocumentLinesModel;
                        if (line != null)
                        {
                            // Only the reference belonging to the invoice supplier matters; if
                            // several match, the first one wins.
                            var suppRef = item.SupplierReferences.Where(r => r.SupplierId == _currModel._suppId).FirstOrDefault();
                            if(suppRef!=null)
                            {
                                // The line is filled from the view model the service returns for
                                // this supplier and warehouse, not from the item object just
                                // saved.
                                var itemReference = _service.GetViewItemReference(_currModel._suppId, _currModel._warehouseId, suppRef.Reference);
                                // Passing false keeps the line's unit price and discount. The
                                // quantity is still set to 1 if it was 0.
                                updateLineFromItem(line, itemReference, false);
                            }
                       
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Sets which columns are editable for the selected line's type. The whole grid is unlocked
        /// first, and only the default branch locks it again. Each branch sets only some of the
        /// columns. A column a branch leaves out keeps the state from the previous call: the
        /// Discount branch does not touch the reference column, and the Comment branch does not
        /// touch the expiry and lot columns.
        /// </summary>
        private void columnsEnabledChange()
        {
            var line = _dtgLine.SelectedItem as DocumentLinesModel;
            if (line != null)
            {
                _dtgLine.IsReadOnly = false;
                switch (line.DocLineType)
                {
                    // Free-value lines are typed by hand: description, quantity, price, discount
                    // and VAT are editable. Final price, expiry and lot stay locked.
                    case DocumentLineType.NaturaValue:
                    case DocumentLineType.Discount:
                        _colDescription.IsReadOnly = false;
                        _colQuantity.IsReadOnly = false;
                        _colUnitPrice.IsReadOnly = false;
                        _colFinalPrice.IsReadOnly = true;
                        _colDiscountApplied.IsReadOnly = false;
                        _colExp.IsReadOnly = true;
                        _colLot.IsReadOnly = true;
                        _colVat.IsReadOnly = false;
                        break;
                    // Item-like lines take their description and VAT from the item reference, so
                    // those columns are locked. Reference, quantity, price, discount, expiry and
                    // lot stay editable.
                    case DocumentLineType.NoMovedConfirmedQty:
                    case DocumentLineType.Items:
                    case DocumentLineType.StockOut:
                        _colReference.IsReadOnly = false;
                        _colQuantity.IsReadOnly = false;
                        _colUnitPrice.IsReadOnly = false;
                        _colFinalPrice.IsReadOnly = true;

                        _colDiscountApplied.IsReadOnly = false;
                        _colDescription.IsReadOnly = true;
                        _colExp.IsReadOnly = false;
                        _colLot.IsReadOnly = false;
                        _colVat.IsReadOnly = true;
                        break;
                    // On a packing-slip line only the reference cell can be edited. colOnLostFocus
                    // reads the text typed there as the code of an account-payable document.
                    case DocumentLineType.OpenPackingSlip:
                        _colReference.IsReadOnly = false;
                        _colQuantity.IsReadOnly = true;
                        _colUnitPrice.IsReadOnly = true;
                        _colFinalPrice.IsReadOnly = true;

                        _colDiscountApplied.IsReadOnly = true;
                        _colDescription.IsReadOnly = true;
                        _colExp.IsReadOnly = true;
                        _colLot.IsReadOnly = true;
                        _colVat.IsReadOnly = true;
                        break;
                    // Comment lines allow only the description to be edited.
                    case DocumentLineType.Comment:
                        _colReference.IsReadOnly = true;
                        _colQuantity.IsReadOnly = true;
                        _colUnitPrice.IsReadOnly = true;
                        _colFinalPrice.IsReadOnly = true;

                        _colDiscountApplied.IsReadOnly = true;
                        _colDescription.IsReadOnly = false;
                        _colVat.IsReadOnly = true;
                        break;
                    // Open orders, quotations, billing orders and any type not listed lock the
                    // whole grid. Because the grid is unlocked again at the start of each call,
                    // selecting a different line restores editing.
                    case DocumentLineType.OpenBillingOrderRcv:
                    case DocumentLineType.OpenOrder:
                    case DocumentLineType.OpenSuppQuotation:
                    default:
                        _dtgLine.IsReadOnly = true;
                        break;
                }

            }
        }

        /// <summary>
        /// Applies the type picked in a line's type combo to the current row. Clearing the
        /// selection falls back to Items. The type is remembered for the next new row, and then the
        /// column locks are refreshed.
        /// </summary>
        private void colCmb_OnSelectValueChanged(object sender, SelectionChangedEventArgs e)
        {
            var line = _dtgLine.CurrentItem as DocumentLinesModel;
            if (line != null)
            {
                if (e.AddedItems.Count > 0)
                {
                    // The selected combo entry is read as a KeyValue whose Value holds the
                    // line-type enum.
                    line.DocLineType = (DocumentLineType)(e.AddedItems[0] as KeyValue).Value;
                }
                else
                {
                    line.DocLineType = DocumentLineType.Items;
                }
                _lastDocLineType = line.DocLineType;

                columnsEnabledChange();
            }
        }

        /// <summary>
        /// Gives a new grid row the last chosen line type and moves the current cell to the
        /// _referenceCode column, so typing starts there. Only plain Items lines receive the
        /// default discount; StockOut and NoMovedConfirmedQty rows do not.
        /// </summary>
        private void dtgLine_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            var model = e.NewItem as DocumentLinesModel;
            if (model != null)
            {
                model.DocLineType = _lastDocLineType;
                DataGridColumn column;
                if (_dtgLine.TryGetColumn("_referenceCode", out column))
                {
                    // The row stays the same (CurrentCell.Item); only the column changes.
                    _dtgLine.CurrentCell = new DataGridCellInfo(_dtgLine.CurrentCell.Item, column);
                }
                if (model.DocLineType == DocumentLineType.Items)
                    model.DiscountApplyed = _defaultDiscount;
                columnsEnabledChange();
            }
        }

        /// <summary>
        /// Runs when a text cell loses focus and has non-blank text; the trimmed text is handled
        /// according to the line type. Item-like lines look up a supplier reference. If none exists
        /// but an item matches, the user may link the item to the supplier, and the line is then
        /// filled after variant selection. Packing-slip lines look up an open document by exact
        /// code, and other types only recompute their totals.
        /// </summary>
        private void colOnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var txb = sender as TextBox;
                if (txb != null && !txb.Text.IsNullOrEmpties())
                {
                    var txt = txb.Text.Trim();
                    var line = _dtgLine.CurrentItem as DocumentLinesModel;
                    if (line != null)
                    {
                        if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType && !txt.IsNullOrEmpties())
                        {
                            // The same trimmed text is passed in all three search positions, so
                            // one typed value is matched several ways at once.
                            var itemReference = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, txt, txt, txt);
                            if (itemReference == null)
                            {
                                var item = _service.GetViewItem(null, txt, txt);
                                if (item != null)
                                {
                                    PopUp p = new PopUp(TypePopUp.Question, Labels.DoYouWantAssociatedItemToSupp, this);
                                    p.ShowEx();
                                    // Declining leaves the line unchanged and returns before the
                                    // focus is moved.
                                    if (!p.DialogResult.GetValueOrDefault())
                                        return;
                                    PopUp popUp = new PopUp(TypePopUp.Form, Labels.InsertSuppCode, this);
                                    var tbSupp = CiD.AddTextBox(popUp.ControlWrapPanel, Labels.Reference, labelDictionary: LabelDictionary.Twenty4);
                                    // The reference box starts with the item code, so accepting
                                    // without editing saves the item code as the supplier
                                    // reference.
                                    tbSupp.Text = item.ItemCode;
                                    popUp.ShowEx();
                                    if (!popUp.DialogResult.GetValueOrDefault() || tbSupp.Text.IsNullOrEmpties())
                                        return;
                                    // A new supplier reference starts with zero average, last,
                                    // list and promo prices and is not in promotion. Its creation
                                    // and update fields use the current user and the local time.
                                    SupplierReferenceModel suppref = new SupplierReferenceModel()
                                    {
                                        CreatedBy = GlobalProperty.Instance().User,
                                        CreationDate = DateTime.Now,
                                        InPromo = false,
                                        ItemCode = item.ItemCode,
                                        Reference = tbSupp.Text,
                                        UpdateBy = GlobalProperty.Instance().User,
                                        UpdateDate = DateTime.Now,
                                        AvgPrice = 0,
                                        SupplierId = _currModel._suppId,
                                        ItemID = item.ID,
                                        LastPrice = 0,
                                        ListPrice = 0,
                                        PricePromo = 0,
                                    };
                                    var resAdd = _service.AddSuppReference(suppref);
                                    // A null SupplierReferenceModel in the result means the save
                                    // failed, and the error popup is shown.
                                    suppref = resAdd.SupplierReferenceModel;
                                    if (suppref == null)
                                    {
                                        new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this).ShowEx();
                                        return;
                                    }
                                    // The line is filled from a new lookup by the reference that
                                    // was saved, not from the model just built.
                                    itemReference = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, suppref.Reference);
                                }
                            }
                            // GetItemVariants returns a pair. The line is updated only when Item1
                            // is true, using the variant data in Item2. If the pair comes back
                            // false, the line is left unchanged, but the focus still moves.
                            var variantResult = UtilityModules.GetItemVariants(itemReference, _service, _client, true);
                            if (variantResult.Item1)
                            {
                                itemReference.setItemVariantStock(variantResult.Item2);
                                // Passing true lets the reference set the unit price, the base
                                // price and any promo discount.
                                updateLineFromItem(line, itemReference, true);
                            }
                            // The focus goes to the column at index 4 by position, so reordering
                            // the grid's columns changes where it lands. The routed event is then
                            // marked handled.
                            _dtgLine.CurrentCell = new DataGridCellInfo(_dtgLine.CurrentCell.Item, _dtgLine.Columns[4]);
                            _dtgLine.Focus();
                            e.Handled = true;
                        }
                        else if (line.DocLineType == DocumentLineType.OpenPackingSlip)
                        {
                            // Only an unassociated account-payable document of this supplier whose
                            // code equals the text exactly is taken. If none is found, the null
                            // result resets the line to an empty document.
                            var selDoc = _service.GetDocuments(new DocumentsFilter(false, documentType: Common.Enum.DocumentType.AccountPayable) { ExactCode = true, DocumentCode = txt, SupplierId = _currModel._suppId, Associated = false }).DocumentsModels.FirstOrDefault();
                            updateLineFromSuppPackingSlip(line, selDoc);
                        }
                        else
                        {
                            // Lines that are neither item-like nor packing slips only recompute
                            // their totals.
                            updateRow();
                        }


                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Fills an item-like line from a supplier item reference, or clears it when the reference
        /// is null. When updateQP is true, the unit and base prices are set to the list price and a
        /// promo discount is applied; when false, the prices and discount stay as they were. Lines
        /// of any other type are not changed here, but they still reach updateRow and DataChanged.
        /// </summary>
        private void updateLineFromItem(DocumentLinesModel line, ViewItemReferenceModel itemReference, bool updateQP = true)
        {
            if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType)
            {
                if (itemReference != null)
                {
                    if (updateQP)
                    {
                        if (line.Quantity == 0)
                        {
                            line.Quantity = 1;
                        }
                        line.BaseUnitPrice = itemReference.ListPrice;
                        line.UnitPrice = itemReference.ListPrice;
                        if (itemReference.InPromoBuy)
                        {
                            // The promo discount is stored as an absolute amount rounded to 2
                            // decimals and formatted with the current culture. For example, list
                            // 10.00 and promo 8.50 give an amount of 1.5. Without a promotion, the
                            // existing discount, such as the new-row default, is kept.
                            line.DiscountApplyed = $"{Math.Round(itemReference.ListPrice - itemReference.PricePromoBuy, 2)}";
                        }
                    }
                    line.ItemId = itemReference.ItemId;
                    line.ItemCode = itemReference.ItemCode;
                    line.ItemReferenceId = itemReference.ID;
                    line.ItemReference = itemReference.Reference;
                    line.Description = itemReference.Description;
                    // A missing VAT value becomes 0.
                    line.VatValue = itemReference.VatValue ?? 0;
                    line._sellPrice = itemReference.Price;
                    line._lastCost = itemReference.LastPrice;
                    line.UM = itemReference.UM;
                    // Without a selected variant, both variant ids are null.
                    line.Variant1 = itemReference.SelectedVariant?.ItemVariantLine1ID;
                    line.Variant2 = itemReference.SelectedVariant?.ItemVariantLine2ID;
                    // The quantity also defaults to 1 when updateQP is false, so a filled item
                    // line never keeps a zero quantity.
                    if (line.Quantity == 0)
                    {
                        line.Quantity = 1;
                    }
                }
                else
                {
                    // With no reference, every item field is cleared and the quantity is set to 0,
                    // so updateRow produces zero totals.
                    line.ItemId = null;
                    line.ItemCode = null;
                    line.ItemReferenceId = null;
                    line.ItemReference = null;
                    line.UnitPrice = 0;
                    line.BaseUnitPrice = 0;
                    line.DiscountApplyed = "";
                    line._lastCost = 0;
                    line.Description = "";
                    line.VatValue = 0;
                    line._sellPrice = 0;
                    line.UM = null;
                    line.Quantity = 0;
                    line.Variant1 = null;
                    line.Variant2 = null;
                }
            }
            // updateRow is called without an argument, so it recomputes the grid's selected row.
            updateRow();
            line.DataChanged();
        }


        /// <summary>
        /// Turns a line into a reference to a whole account-payable document. Item fields and last
        /// cost are cleared, and the totals are copied from the document instead of being computed.
        /// A null document leaves an empty account-payable model as DocumentRef and zero totals.
        /// VAT is reset only in that null case.
        /// </summary>
        private void updateLineFromSuppPackingSlip(DocumentLinesModel line, DocumentsModel selectedDoc)
        {
            line.ItemId = null;
            line.ItemCode = null;
            line.ItemReferenceId = null;
            line.ItemReference = null;

            line._lastCost = null;
            if (selectedDoc != null)
            {
                line.Quantity = 0;
                line.DocumentRef = selectedDoc;
                line.UnitPrice = 0;
                // The description is the document code followed by its date in the current
                // culture's short date pattern.
                line.Description = selectedDoc.DocumentCode + " - " + selectedDoc.Date.ToString("d");
                line.TotalLineNoVat = selectedDoc.TotalNoVat;
                line.TotalLineVat = selectedDoc.Total;
            }
            else
            {
                line.DocumentRef = new DocumentsModel(Common.Enum.DocumentType.AccountPayable);
                line.UnitPrice = 0;
                line.Description = "";
                line.VatValue = 0;
                line.TotalLineNoVat = 0;
                line.TotalLineVat = 0;
            }
            line.DataChanged();
        }

        /// <summary>
        /// Handles function keys on the line grid. Shift+F1 or F2 opens the item search. Plain F1
        /// on a named column either computes a discount for the DiscountApplyed column or opens the
        /// supplier-reference or packing-slip search. The Shift test comes first, because the plain
        /// F1 branch would otherwise catch Shift+F1.
        /// </summary>
        private void dtgLine_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if ((e.Key == Key.F1 && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) || e.Key == Key.F2)
                {
                    e.Handled = true;
                    if (sender is DataGrid)
                    {
                        searchAndPopulateFromItem();
                    }
                }
                else if (e.Key == Key.F1)
                {
                    var dtg = sender as DataGrid;
                    if (dtg != null)
                    {
                        var dtc = dtg.CurrentColumn as IDataGridColumnName;
                        if (dtc != null)
                        {
                            e.Handled = true;
                            // The column is matched by its Name string "DiscountApplyed", which
                            // must equal the name its IDataGridColumnName column reports.
                            if (dtc.Name == "DiscountApplyed")
                            {
                                var line = dtg.SelectedItem as DocumentLinesModel;
                                if (line != null)
                                {
                                    // Only a non-null result from calculateUnitPrice replaces the
                                    // discount, after which the row is recomputed.
                                    string discount = calculateUnitPrice(line.BaseUnitPrice);
                                    if (discount != null)
                                    {
                                        line.DiscountApplyed = discount;
                                        line.DataChanged();
                                        updateRow();
                                    }
                                }
                            }
                            else
                            {
                                searchAndPopulateFromSuppRefOrSuppPackingSlip();
                            }

                        }


                    }

                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Opens a search for the selected line based on its type. Item-like lines pick one
        /// supplier reference, starting from the line's reference code, and fill the line with
        /// prices. Packing-slip lines pick confirmed, unassociated account-payable documents of
        /// this supplier and warehouse. Documents already attached to lines are excluded.
        /// </summary>
        private void searchAndPopulateFromSuppRefOrSuppPackingSlip()
        {
            try
            {
                var line = _dtgLine.SelectedItem as DocumentLinesModel;
                if (line == null)
                {
                    return;
                }
                if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType)
                {
                    var p = new DiscoveryItemReference(SelectionMode.Single, _client, _currModel.Supplier.ID, _currModel._warehouseId, line._referenceCode);
                    p.ShowEx();
                    if (p == null)
                        return;

                    if (p.DialogResult.GetValueOrDefault())
                    {
                        // Passing true makes the picked reference set the quantity default, the
                        // prices and any promo discount.
                        updateLineFromItem(line, p.SelectedItem, true);
                        // The focus moves forward three times: twice from the element focused
                        // before the move, then once from whichever element holds the focus after
                        // that.
                        var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                        var focused = Keyboard.FocusedElement as UIElement;
                        focused?.MoveFocus(tRequest);
                        focused?.MoveFocus(tRequest);
                        (Keyboard.FocusedElement as UIElement)?.MoveFocus(tRequest);
                    }
                }
                else if (line.DocLineType == DocumentLineType.OpenPackingSlip)
                {
                    long[] packingSlipIds = null;
                    // Slips already attached as lines, including the current one, are passed as
                    // ExcludeIDs so the same slip cannot be picked twice. Lines whose
                    // DocumentRef has not been set yet are skipped.
                    packingSlipIds = _currModel.DocLinesModel.Where(w => w.DocLineType == DocumentLineType.OpenPackingSlip && w.DocumentRef != null)
                            .Select(s => s.DocumentRef.ID).ToArray();

                    var filter = new DocumentsFilter(false, Common.Enum.DocumentType.AccountPayable)
                    {
                        Associated = false,
                        Confirmed = true,
                        SupplierId = _currModel._suppId,
                        ExcludeIDs = packingSlipIds,
                        WarehouseId = _currModel._warehouseId
                    };
                    // Multiple selection lets one search add several packing slips at once.
                    var p = new DiscoveryDocuments(SelectionMode.Multiple, _client, filter);

                    p.ShowEx();
                    if (p == null)
                        return;
                    if (p.DialogResult.GetValueOrDefault())
                    {
                        if (p.SelectedItems?.Any() ?? false)
                        {
                            // The current line is removed, and one new packing-slip line per
                            // picked document is appended at the end of the collection, so the
                            // picks do not take the original row's position.
                            _currModel.DocLinesModel.Remove(line);
                            for (int i = 0; i < p.SelectedItems.Length; i++)
                            {
                                DocumentLinesModel doc = new DocumentLinesModel();
                                doc.DocLineType = DocumentLineType.OpenPackingSlip;
                                updateLineFromSuppPackingSlip(doc, p.SelectedItems[i]);
                                _currModel.DocLinesModel.Add(doc);
                            }
                            // The grid's ItemsSource is cleared and set again so the grid rebinds
                            // to the changed collection, and then updateHeader is called.
                            _dtgLine.ItemsSource = null;
                            _dtgLine.ItemsSource = _currModel.DocLinesModel;
                            updateHeader();
                        }
                        else
                        {
                            // If SelectedItems is empty, the single SelectedItem fills the current
                            // line in place.
                            if (p.SelectedItem != null)
                            {
                                updateLineFromSuppPackingSlip(line, p.SelectedItem);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Picks an item from the item search for the selected item-like line, starting from its
        /// item code and warehouse, and then finds the supplier reference by item code. Unlike
        /// colOnLostFocus, a missing reference goes straight to the create form, with no yes/no
        /// question first. The line then keeps its prices (updateQP false).
        /// </summary>
        private void searchAndPopulateFromItem()
        {
            var line = _dtgLine.SelectedItem as DocumentLinesModel;
            if (line != null && line.DocLineType.GetUDocLineTypesAtt().IsItemsType)
            {
                var p = new DiscoveryItem(SelectionMode.Single, _client, line.ItemCode, null, _currModel._warehouseId);
                p.ShowEx();
                if (p == null)
                    return;
                if (p.DialogResult.GetValueOrDefault())
                {
                    var item = p.SelectedItem;
                    // The first search position is null, so the lookup matches by item code only.
                    var itemReference = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, null, item.ItemCode);
                    if (itemReference == null)
                    {
                        PopUp popUp = new PopUp(TypePopUp.Form, Labels.InsertSuppCode, this);
                        var tbSupp = CiD.AddTextBox(popUp.ControlWrapPanel, Labels.Reference, labelDictionary: LabelDictionary.Twenty4);
                        tbSupp.Text = item.ItemCode;
                        popUp.ShowEx();
                        if (!popUp.DialogResult.GetValueOrDefault() || tbSupp.Text.IsNullOrEmpties())
                            return;
                        SupplierReferenceModel suppref = new SupplierReferenceModel()
                        {
                            CreatedBy = GlobalProperty.Instance().User,
                            CreationDate = DateTime.Now,
                            InPromo = false,
                            ItemCode = item.ItemCode,
                            Reference = tbSupp.Text,
                            UpdateBy = GlobalProperty.Instance().User,
                            UpdateDate = DateTime.Now,
                            AvgPrice = 0,
                            SupplierId = _currModel._suppId,
                            ItemID = item.ID,
                            LastPrice = 0,
                            ListPrice = 0,
                            PricePromo = 0,
                        };
                        var resAdd = _service.AddSuppReference(suppref);
                        suppref = resAdd.SupplierReferenceModel;
                        if (suppref == null)
                        {
                            new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this).ShowEx();
                            return;
                        }
                        itemReference = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, suppref.Reference);
                    }
                    // Passing false keeps the line's unit price and discount; only the item data
                    // is filled in.
                    updateLineFromItem(line, itemReference, false);
                    var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                    var focused = Keyboard.FocusedElement as UIElement;
                    focused?.MoveFocus(tRequest);
                    focused?.MoveFocus(tRequest);
                    (Keyboard.FocusedElement as UIElement)?.MoveFocus(tRequest);
                }
            }
        }

        /// <summary>
        /// Event handler that recomputes the totals of the selected row after a cell edit.
        /// </summary>
        private void colUpdateRow(object sender, RoutedEventArgs e)
        {

            updateRow();
        }

        /// <summary>
        /// Recomputes one line, either the one given or the grid's selected row. Packing-slip lines
        /// are skipped, because their totals come from the document. Quantity is rounded to a whole
        /// number unless the unit of measure is by weight. A quantity, price or VAT that is
        /// negative or above 100000 is reset to 0. Exceptions are logged.
        /// </summary>
        private void updateRow(DocumentLinesModel line = null)
        {
            try
            {
                if (line == null)
                {
                    var line2 = _dtgLine.SelectedItem as DocumentLinesModel;
                    if (line2 != null)
                    {
                        line = line2;
                    }
                }
                if (line != null && line.DocLineType != DocumentLineType.OpenPackingSlip)
                {
                    if (line.DocLineType != DocumentLineType.OpenPackingSlip)
                    {
                        // ApplyedDiscount runs first, so the rounding, range checks and totals
                        // below see the line as it leaves that call.
                        line.ApplyedDiscount();
                        if (line.UM.HasValue)
                        {
                            if (!line.UM.Value.GetUMsAttribute().IsBalanceWeight)
                            {
                                // Rounding uses the default to-even mode: 2.4 becomes 2, 2.5
                                // becomes 2, and 3.5 becomes 4.
                                line.Quantity = Math.Round(line.Quantity, 0);
                            }
                        }
                        if (line.Quantity < 0 || line.Quantity > 100000)
                        {
                            line.Quantity = 0;
                        }
                        if (line.UnitPrice < 0 || line.UnitPrice > 100000)
                        {
                            line.UnitPrice = 0;
                        }
                        if (line.VatValue < 0 || line.VatValue > 100000)
                        {
                            line.VatValue = 0;
                        }
                        // VAT is a fraction. For example, quantity 2, unit price 5 and VAT 0.22
                        // give 10 without VAT and 12.2 with VAT.
                        line.TotalLineNoVat = line.Quantity * line.UnitPrice;
                        line.TotalLineVat = line.Quantity * line.UnitPrice * (1 + line.VatValue);
                    }
                    else
                    {
                        line.TotalLineNoVat = line.DocumentRef==null ? 0:line.DocumentRef.TotalNoVat;
                        line.TotalLineVat = line.DocumentRef == null ? 0 : line.DocumentRef.Total;
                    }
                    // StockOut, Discount and NoMovedConfirmedQty lines reduce the invoice, so
                    // their totals are negated: the example above becomes -10 and -12.2.
                    switch (line.DocLineType)
                    {
                        case DocumentLineType.StockOut:
                        case DocumentLineType.Discount:
                        case DocumentLineType.NoMovedConfirmedQty:
                            line.TotalLineNoVat = -line.TotalLineNoVat;
                            line.TotalLineVat = -line.TotalLineVat;
                            break;
                    }
                    line.DataChanged();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


    }
}
