/*
 * Builds the detail area of the supplier-invoice wizard page. It creates a lines tab with an
 * editable grid of DocumentLinesModel rows and a meat-control tab with a grid of MeatControlModel
 * rows. Each column binds one model property and carries a filter lambda. Editable amount columns
 * share the colUpdateRow lost-focus handler, and grid events are wired for deleting rows, changing
 * a sell price on double-click, row editing, keys, new items and row colouring. Both grids are
 * filled with copied lists taken from _currModel and become read-only once the document is
 * confirmed or closed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using Common.StringFormat;
using NerpLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.Helper.Extention;
using System.Xml.Serialization;
using System.Windows.Markup;
using Common;
using System.Resources;
using Common.Service;
using ServiceHelper = Common.Service.ServiceHelper;
using VisualApplicationFramework.Controls.SmartPopUps;
using System.Windows;
using System.Windows.Input;
using static VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridTextColumnCustom;

#endregion

namespace Client.Modules._Documents.Wizard
{
    public partial class Wizard_SuppInvoice : PageAncestralHeaderDetail, IDestinazioneLetturaIa
    {
        #region Dettaglio

        /// <summary>
        /// Creo Visuale Dettaglio
        /// </summary>
        protected override void DrawingDetail()
        {
            // The lines tab and its grid are created first, because every column below takes
            // _dtgLine as its owner and filter target.
            _tabRows = CiD.AddTabItem(_tabDetail, Labels.Line, TabItemDictionary.LabelTabItem);

            _dtgLine = CiD.AddDataGrid(_tabRows, DataGridDictionary.Detail);

            // The line-type choices come from the current document type, so the combo offers only
            // the line kinds that EnumHelper allows for this kind of document.
            var docLineTypesEnum = CiD.GetSourceEnum<DocumentLineType>(EnumHelper.GetDocLineTypeFromDocType(_currModel.DocumentType));

            // The type combo is bound two-way with PropertyChanged, so a new selection reaches the
            // model immediately rather than on lost focus. Its filter converts the enum to int
            // before matching.
            var dtgLineTypeCombo = new DataGridComboBoxColumnCustom("DocLineType", Labels.Type, docLineTypesEnum, "Display", "Value", new DataGridLength(70, DataGridLengthUnitType.Pixel),
                false, new BindConvKeyValueCmb(typeof(DocumentLineType)), BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged, _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).DocLineType.ToInt().FilterCust(t, s), typeof(DocumentLineType));


            _dtgLine.Columns.Add(dtgLineTypeCombo);
            // A change of line type is handled by colCmb_OnSelectValueChanged, which is separate
            // from the colUpdateRow recalculation that the numeric columns use.
            dtgLineTypeCombo.OnSelectValueChanged += colCmb_OnSelectValueChanged;
            // The reference column takes builderContextMenuItemRef as its context-menu builder,
            // and its lost focus goes to colOnLostFocus instead of colUpdateRow.
            _colReference = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel._referenceCode),
                Labels.Reference,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f)._referenceCode.FilterCust(t, s), "",
                false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null,
                builderContextMenuItemRef);


            _colReference.OnLostFocus += colOnLostFocus;
            _colReference.Order = 10;
            _dtgLine.Columns.Add(_colReference);
            _colDescription = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.Description),
                Labels.Description,
                new DataGridLength(2.5, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).Description.FilterCust(t, s));
            _colDescription.Order = 15;
            _dtgLine.Columns.Add(_colDescription);
            // Quantity is parsed through BindConvTextToDouble with the Numeric_0_00 format and
            // written back only on lost focus. The colUpdateRow handler therefore sees the
            // committed value.
            _colQuantity = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.Quantity),
                Labels.Quantity,
                new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay,
                UpdateSourceTrigger.LostFocus, 0, new BindConvTextToDouble(LR_StringFormat.Numeric_0_00), null, 0,_dtgLine,
                null,
                (t, s) => f => ((DocumentLinesModel)f).Quantity.FilterCust(t, s)
                );
            _colQuantity.Order = 20;
            _colQuantity.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colQuantity);

            // The base unit price uses BindConvTextToDoubleEval, unlike quantity, which uses
            // BindConvTextToDouble. It is shown in the grid currency format.
            _colUnitPrice = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.BaseUnitPrice),
                Labels.BaseUnitPrice,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).BaseUnitPrice.FilterCust(t, s),
                LR_StringFormat.CurrencyDateGridColumn,
                false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 30,
                new BindConvTextToDoubleEval());
            _colUnitPrice.Order = 30;
            // Quantity, base price, discount and VAT all subscribe to colUpdateRow. Editing any
            // one of them triggers the same row recalculation when the cell loses focus.
            _colUnitPrice.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colUnitPrice);

            _colDiscountApplied = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.DiscountApplyed),
                Labels.Discount,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).DiscountApplyed.FilterCust(t, s),
                null,
                false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 30);
            _colDiscountApplied.Order = 35;
            _colDiscountApplied.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colDiscountApplied);
            // The column labelled unit price binds UnitPrice, while the editable base price column
            // above binds BaseUnitPrice. The two are separate model properties.
            _colFinalPrice = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.UnitPrice),
                Labels.UnitPrice,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).UnitPrice.FilterCust(t, s), LR_StringFormat.CurrencyDateGridColumn,
                true, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 30,
                new BindConvTextToDoubleEval());
            _dtgLine.Columns.Add(_colFinalPrice);


            _colLastCost = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel._lastCost),
                Labels.LastCost,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f)._lastCost.FilterCust(t, s),
                LR_StringFormat.CurrencyDateGridColumn,

                false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0);
            // The column is added to the grid before SetAlert and IsReadOnly are applied to the
            // same instance.
            _dtgLine.Columns.Add(_colLastCost);
            _colLastCost.SetAlert("_alertCost");
            // Last cost is set read-only directly, so it can be viewed but never typed into from
            // this grid.
            _colLastCost.IsReadOnly = true;
            // The sell price column is not edited in place. A double-click on it opens the price
            // popup handled further down, which matches the column by the name "_sellPrice".
            _colSellPrice = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel._sellPrice),
                Labels.SellPrice,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f)._sellPrice.FilterCust(t, s), LR_StringFormat.CurrencyDateGridColumn,
                true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0);
            _dtgLine.Columns.Add(_colSellPrice);
            _colSellPrice.SetAlert("_alertPrice");

            // The mark-up percentage is bound OneWay, so anything shown here never flows back into
            // MarkUpPerc.
            _colMarginPerc = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.MarkUpPerc),
                Labels.MarkUpPerc,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).MarkUpPerc.FilterCust(t, s), LR_StringFormat.Percentage,
                true, BindingMode.OneWay, UpdateSourceTrigger.LostFocus, 0);
            _dtgLine.Columns.Add(_colMarginPerc);


            // The expiration column accepts dates in either the YearMonthDay or the Year2MonthDay
            // format. Its filter lambda takes a from/to pair, making it a range filter unlike the
            // text columns.
            _colExp = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.Expiration),
                Labels.Expiration,
                new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay,
                UpdateSourceTrigger.LostFocus, 0, new BindConvTextToDatetime(LR_StringFormat.YearMonthDay, LR_StringFormat.Year2MonthDay), null, 0,_dtgLine,
                null,null,
                (t, from, to) => f => ((DocumentLinesModel)f).Expiration.FilterCust(t, from, to));
            _colExp.Order = 40;
            _dtgLine.Columns.Add(_colExp);


            _colLot = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.Lot),
                Labels.Lot,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).Lot.FilterCust(t, s));
            _colLot.Order = 50;
            _dtgLine.Columns.Add(_colLot);

            // The VAT column is narrower than most (0.8 star) and shown as a percentage. Leaving
            // it also runs colUpdateRow.
            _colVat = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.VatValue),
                Labels.Vat,
                new DataGridLength(0.8, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).VatValue.FilterCust(t, s), LR_StringFormat.Percentage,
                false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0);
            _colVat.OnLostFocus += colUpdateRow;
            _colVat.Order = 55;
            _dtgLine.Columns.Add(_colVat);

            // TotalDiscount is bound by a literal property name, with no owner grid and no filter
            // lambda, unlike the other line columns.
            _colTotDiscount = new DataGridTextColumnCustom(
                "TotalDiscount",
                Labels.TotalDiscount,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                LR_StringFormat.CurrencyDateGridColumn,
                true, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0);
            _dtgLine.Columns.Add(_colTotDiscount);
            _colTotDiscount = new DataGridTextColumnCustom(
                "TotalDiscount",
                Labels.TotalDiscount,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                LR_StringFormat.CurrencyDateGridColumn,
                true, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0);
            _dtgLine.Columns.Add(_colTotDiscount);
            // The net and gross line totals are both bound to model properties with currency
            // format. Neither subscribes to colUpdateRow.
            _colTotNoVat = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.TotalLineNoVat),
                Labels.TotalNoVat,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).TotalLineNoVat.FilterCust(t, s),
                LR_StringFormat.CurrencyDateGridColumn,
                true, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0);
            _dtgLine.Columns.Add(_colTotNoVat);
            _colTotVat = new DataGridTextColumnCustom(
                nameof(DocumentLinesModel.TotalLineVat),
                Labels.Total,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgLine,
                (t, s) => f => ((DocumentLinesModel)f).TotalLineVat.FilterCust(t, s),
                LR_StringFormat.CurrencyDateGridColumn,
                true, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0);
            _dtgLine.Columns.Add(_colTotVat);

            // The Confirmed and Closed checkbox columns pass _dtgLine twice, once as owner and
            // once as the final argument.
            _colConfirmed = new DataGridCheckBoxColumnCustom(
                nameof(DocumentLinesModel.Confirmed),
                Labels.Confirmed,
                new DataGridLength(0.8, DataGridLengthUnitType.Star),
                _dtgLine,
                t => f => ((DocumentLinesModel)f).Confirmed.FilterCust(t), true, false, _dtgLine);

            _dtgLine.Columns.Add(_colConfirmed);

            _colClosed = new DataGridCheckBoxColumnCustom(
                nameof(DocumentLinesModel.Closed),
                Labels.Closed,
                new DataGridLength(0.8, DataGridLengthUnitType.Star),
                _dtgLine,
           t => f => ((DocumentLinesModel)f).Closed.FilterCust(t), true, false, _dtgLine);
            _dtgLine.Columns.Add(_colClosed);

            // creaColonneIa runs after the fixed columns and before the zoom and delete buttons,
            // so its columns sit between them. aggiornaColonneIa is called later, once the rows
            // are loaded.
            creaColonneIa();

            _zoomBtn = new DataGridColumnButtonCustom(Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.SmallImage);
            _dtgLine.Columns.Add(_zoomBtn);
            _zoomBtn.OnClick += _zoomBtn_OnClick;

            _deleteBtn = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.SmallImage);
            _dtgLine.Columns.Add(_deleteBtn);
            // The delete button is hidden for a confirmed document. The click handler below also
            // rechecks Confirmed, so a hidden button cannot delete in any case.
            if (_currModel.Confirmed)
            {
                _deleteBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                _deleteBtn.Visibility = Visibility.Visible;
            }

            // Removal builds a new list that keeps every line except the selected instance, then
            // assigns it as ItemsSource. For three lines with the second selected, the grid is
            // left with the first and third. _currModel.DocLinesModel is not touched here.
            _deleteBtn.OnClick += delegate
            {
                try
                {
                    // The new-item placeholder row is excluded because it is not a
                    // DocumentLinesModel. Removing it would make no sense, and the Cast below
                    // expects real lines.
                    if (_dtgLine.SelectedItem != null && !_currModel.Confirmed && _dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                    {
                        _dtgLine.ItemsSource = ((DataGrid)_dtgLine).ItemsSource.Cast<DocumentLinesModel>().Where(t => t != _dtgLine.SelectedItem).ToList();
                        // updateHeader runs only after ItemsSource has been replaced, so it works
                        // on the reduced list. Any exception is logged instead of rethrown.
                        updateHeader();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            };

            // A double-click acts only when the current cell is in the "_sellPrice" column and the
            // row is a real DocumentLinesModel whose line type attribute marks it as an items
            // type. Double-clicks anywhere else do nothing.
            _dtgLine.MouseDoubleClick += new MouseButtonEventHandler(delegate (object sender, MouseButtonEventArgs e)
            {
                var column = _dtgLine.CurrentCell.Column as IDataGridColumnName;
                if (column != null)
                {
                    if (column.Name == "_sellPrice" && _dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                    {
                        if (_dtgLine.SelectedItem is DocumentLinesModel)
                        {
                            var model = _dtgLine.SelectedItem as DocumentLinesModel;
                            var usType = model.DocLineType.GetUDocLineTypesAtt();
                            if (usType.IsItemsType)
                            {

                                // A line with no sell price passes 0 to the popup through
                                // GetValueOrDefault. VAT and UnitPrice are passed as well. A null
                                // result means the popup was left without a value, and nothing
                                // changes.
                                double? value = SmartPopUp.ChangePrice(model._sellPrice.GetValueOrDefault(), model.VatValue, model.UnitPrice);

                                if (value != null)
                                {
                                    // A price is saved only for lines linked to an item. When
                                    // ItemId is null, the chosen value is dropped without any
                                    // message.
                                    if (model.ItemId != null)
                                    {
                                        // The price table is updated on the service first.
                                        // _sellPrice is set, and DataChanged called, only when the
                                        // returned ResponseModel reports success, so the grid
                                        // shows the new price only once it has been stored.
                                        if (((ServiceHelper.ResponseModel)this._service.AddOrUpdatePriceTable(model.ItemId.Value, (double)value, GlobalProperty.Instance().User)).Result)
                                        {
                                            model._sellPrice = value;
                                            model.DataChanged();
                                        }
                                        else
                                        {
                                            // On failure the model keeps its old sell price and an
                                            // error popup is shown.
                                            new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this, TextBlockDictionary.PopUpSmart, LabelDictionary.PopUp, WindowsDictionary.PopUpSmall).ShowEx();
                                        }
                                    }

                                }

                            }
                        }
                    }
                }
            });


            // Row commit, key handling and new-row initialisation are delegated to
            // dtgLine_RowEditEnding, dtgLine_KeyDown and dtgLine_InitializingNewItem.
            _dtgLine.RowEditEnding += dtgLine_RowEditEnding;
            _dtgLine.KeyDown += dtgLine_KeyDown;
            _dtgLine.InitializingNewItem += dtgLine_InitializingNewItem;

            // Each change of selected cells calls columnsEnabledChange, so column enabling follows
            // the current cell or row.
            _dtgLine.SelectedCellsChanged += (sender, e) =>
            {
                columnsEnabledChange();
            };

            if (_currModel != null)
            {
                // ToList gives the grid its own list. Rows added or removed in the grid change
                // that list, not the DocLinesModel collection itself.
                _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    // A confirmed or closed document makes the whole lines grid read-only. This is
                    // in addition to hiding the delete button.
                    _dtgLine.IsReadOnly = true;
                }

                // aggiornaColonneIa is called only after ItemsSource is set, so it runs with the
                // loaded rows in place.
                aggiornaColonneIa();
            }

            // Row colours depend on document state. For a confirmed document, or an EsitoScarico
            // document, open lines get LineConfirmNotClose and lines that are both closed and
            // confirmed get LineConfirmedAndClose. A line that is closed but not confirmed keeps
            // its default background.
            _dtgLine.LoadingRow += delegate (object sender, DataGridRowEventArgs e)
            {

                if (_currModel.Confirmed)
                {
                    var _model = e.Row.Item as DocumentLinesModel;
                    if (_model != null)
                    {
                        if (!_model.Closed)
                        {
                            e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;
                        }
                        else if (_model.Closed && _model.Confirmed)
                        {
                            e.Row.Background = GlobalProperty.Instance().LineConfirmedAndClose;
                        }
                    }
                }

                else if (_currModel.DocumentType == DocumentType.EsitoScarico)
                {
                    var _model = e.Row.Item as DocumentLinesModel;
                    if (_model != null)
                    {
                        if (!_model.Closed)
                        {
                            e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;
                        }
                        else if (_model.Closed && _model.Confirmed)
                        {
                            e.Row.Background = GlobalProperty.Instance().LineConfirmedAndClose;
                        }
                    }
                }
                else
                {
                    // All other documents hand the row to LetturaIaGriglia.ColoraRiga for
                    // colouring.
                    LetturaIaGriglia.ColoraRiga(e.Row);
                }
            };

            // The meat-control tab is built in the same way, with its own grid and a MeatType
            // combo converted to int for filtering.
            _tabMeatControls = CiD.AddTabItem(_tabDetail, Labels.MeatControl, TabItemDictionary.LabelTabItem);
            _dtgMeatControls = CiD.AddDataGrid(_tabMeatControls, DataGridDictionary.Detail);


            var docLineMeatControlsEnum = CiD.GetSourceEnum(typeof(MeatType));

            var dtgLineMeatControlTypeCombo = new DataGridComboBoxColumnCustom("MeatType", Labels.MeatType, docLineMeatControlsEnum, "Display", "Value", new DataGridLength(1, DataGridLengthUnitType.Star),
                false, new BindConvKeyValueCmb(typeof(MeatType)), BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged, _dtgMeatControls,
                (t, s) => f => ((MeatControlModel)f).MeatType.ToInt().FilterCust(t, s), typeof(MeatType));

            _dtgMeatControls.Columns.Add(dtgLineMeatControlTypeCombo);

            _dtgMeatControls.Columns.Add(new DataGridTextColumnCustom(
                nameof(MeatControlModel.ProductDescription),
                Labels.ProductDescription,
                new DataGridLength(2, DataGridLengthUnitType.Star),
                _dtgMeatControls,
                (t, s) => f => ((MeatControlModel)f).ProductDescription.FilterCust(t, s)));

            _dtgMeatControls.Columns.Add(new DataGridTextColumnCustom(
                nameof(MeatControlModel.Lot),
                Labels.Lot,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgMeatControls,
                (t, s) => f => ((MeatControlModel)f).Lot.FilterCust(t, s)));
            // Quantity, Slaughterhouse and BreedingCode are given the Numeric_0_00 format and
            // update on lost focus. The other text columns use the short constructor without
            // format arguments.
            _dtgMeatControls.Columns.Add(new DataGridTextColumnCustom(
                nameof(MeatControlModel.Quantity),
                Labels.Quantity,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgMeatControls,
                (t, s) => f => ((MeatControlModel)f).Quantity.FilterCust(t, s),
                LR_StringFormat.Numeric_0_00,
                false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0
                ));
            _dtgMeatControls.Columns.Add(new DataGridTextColumnCustom(
                nameof(MeatControlModel.EarTag),
                Labels.EarTag,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgMeatControls,
                (t, s) => f => ((MeatControlModel)f).EarTag.FilterCust(t, s)));
            _dtgMeatControls.Columns.Add(new DataGridTextColumnCustom(
                nameof(MeatControlModel.Slaughterhouse),
                Labels.Slaughterhouse,
                new DataGridLength(1, DataGridLengthUnitType.Star),
                _dtgMeatControls,
                (t, s) => f => ((MeatControlModel)f).Slaughterhouse.FilterCust(t, s),
                LR_StringFormat.Numeric_0_00,
                false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0
                ));
            _dtgMeatControls.Columns.Add(new DataGridTextColumnCustom(
                nameof(MeatControlModel.BreedingCode),
                Labels.BreedingCode,
                new DataGridLength(1, DataGridLengthUnitType.Star),
              _dtgMeatControls,
                (t, s) => f => ((MeatControlModel)f).BreedingCode.FilterCust(t, s),
                LR_StringFormat.Numeric_0_00,
                false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0
                ));
            // Date of slaughter uses the same two-format date converter and range filter as the
            // line expiration column.
            _dtgMeatControls.Columns.Add(new DataGridTextColumnCustom(
                nameof(MeatControlModel.DateOfSlaughter),
                Labels.DateOfSlaughter,
                new DataGridLength(2, DataGridLengthUnitType.Star),
                "", false, BindingMode.TwoWay,
                UpdateSourceTrigger.LostFocus, 0, new BindConvTextToDatetime(LR_StringFormat.YearMonthDay, LR_StringFormat.Year2MonthDay), null, 0, _dtgMeatControls,
                null, null,
                (t, from, to) => f => ((MeatControlModel)f).DateOfSlaughter.FilterCust(t, from, to)));

            // The meat-control delete button uses the same hide-on-confirmed rule as the line
            // delete button.
            _btnMeatControl = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.SmallImage);
            _dtgMeatControls.Columns.Add(_btnMeatControl);

            if (_currModel.Confirmed)
            {
                _btnMeatControl.Visibility = Visibility.Hidden;
            }
            else
            {
                _btnMeatControl.Visibility = Visibility.Visible;
            }

            // Removal here replaces ItemsSource with a filtered list, like the line delete, but
            // there is no try/catch and no updateHeader call.
            _btnMeatControl.OnClick += delegate
            {
                if (_dtgMeatControls.SelectedItem != null && !_currModel.Confirmed && _dtgMeatControls.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    _dtgMeatControls.ItemsSource = _dtgMeatControls.ItemsSource.Cast<MeatControlModel>().Where(t => t != _dtgMeatControls.SelectedItem).ToList();
                }
            };

            if (_currModel != null)
            {
                // Meat controls are also shown from a copied list and become read-only under the
                // same confirmed-or-closed condition as the lines grid.
                _dtgMeatControls.ItemsSource = _currModel.MeatControls.ToList();
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    _dtgMeatControls.IsReadOnly = true;
                }
            }
        }

        #endregion
    }
}
