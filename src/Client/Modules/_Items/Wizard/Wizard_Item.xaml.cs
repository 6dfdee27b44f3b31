/*
 * Runs the item wizard's ingredient tab and several of its other handlers. Enabled ingredients
 * from the service are split into an available list and an assigned list, each with its own search
 * box. A detail group edits quantity, material type and removability for one selected assigned
 * ingredient, and the move buttons reorder the assigned list. Those edits are kept in
 * `_ingredientRecipeOverrides`, keyed by ingredient ID, and every detail handler writes through
 * `_selectedIngredientId`. Other handlers validate bill-of-materials and PLU grid rows, look up
 * items by code or barcode, set the main item and image, and open sell promo wizards.
 */
using Client.Modules._SellPromo.Wizard;
using ClientModule.CS_ObjectProviders.Discovery;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.SellPromo.Request;
using CR_ClientManagerService;
using StandardHelper;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Transactions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using _Labels = CynerenLabels._Labels;

namespace Client.Modules._Items.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_Item.xaml
    /// </summary>
    public partial class Wizard_Item : AncestralStepWizard
    {
        /// <summary>
        /// Builds one double-list row for an ingredient, labelled as "Ingredient (Code)", with the
        /// ingredient model attached so the search filters and selection handlers can read it back.
        /// </summary>
        private ListViewItemExtended<RestaurantIngredientModel> ConstrLineIngredient(RestaurantIngredientModel ingredient)
        {
            return new ListViewItemExtended<RestaurantIngredientModel>(null, ingredient, ListViewItemDictionary.Default)
            {
                Content = CiD.AddLabel(null, ingredient.Ingredient + " (" + ingredient.Code + ")", LabelDictionary.DoubleListItem)
            };
        }

        private void drawIngredientsTab(TabItem tabItem)
        {
            var allIngredients = _service.GetRestaurantIngredients(new RestaurantIngredientsFilter
            {
                Enabled = true
            });
            // Existing recipe lines are sorted by SortOrder so the assigned list starts in the
            // saved order.
            RestaurantItemIngredientModel[] itemIngredients = _currModel.RestaurantIngredients.OrderBy(o => o.SortOrder).ToArray();
            var assignedIds = itemIngredients.Select(s => s.IngredientId).ToArray();

            // Available ingredients are the enabled ones not already assigned, sorted
            // alphabetically by Description.
            var availableModels = allIngredients.Where(w => !assignedIds.Contains(w.ID)).OrderBy(o => o.Description).ToList();
            // Assigned models follow the SortOrder of `itemIngredients`. An assigned ID that has
            // no match among the enabled ingredients is dropped from the list.
            var assignedModels = assignedIds.Select(id => allIngredients.FirstOrDefault(f => f.ID == id)).Where(w => w != null).ToList();

            // The existing recipe lines seed the override map. ToDictionary requires each
            // IngredientId to occur only once and throws ArgumentException on a duplicate.
            _ingredientRecipeOverrides = itemIngredients.ToDictionary(k => k.IngredientId, v => v);

            var stackPanel = tabItem.AddStackPanel(StackPanelDictionary.ParentStackPanelIngredients);

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(400) },
                    new ColumnDefinition { Width = new GridLength(150) },
                    new ColumnDefinition { Width = new GridLength(400) }
                }
            };
            grid.AddChild(stackPanel);

            var panelSearchAvailable = new StackPanel();
            Grid.SetColumn(panelSearchAvailable, 0);
            grid.Children.Add(panelSearchAvailable);
            // The left column of the grid holds the search box for available ingredients, and the
            // right column holds the one for assigned ingredients.
            _txtSearchAvailableIngredients = panelSearchAvailable.AddTextBox(_Labels.Labels.Search, TextBoxDictionary.Default, LabelDictionary.TopIcon_Search);

            var panelSearchAssigned = new StackPanel();
            Grid.SetColumn(panelSearchAssigned, 2);
            grid.Children.Add(panelSearchAssigned);
            _txtSearchAssignedIngredients = panelSearchAssigned.AddTextBox(_Labels.Labels.Search, TextBoxDictionary.Default, LabelDictionary.TopIcon_Search);

            _dblIngredients = new DoubleList<RestaurantIngredientModel>(ConstrLineIngredient, availableModels, assignedModels, _Labels.Labels.AvailableServer, _Labels.Labels.SelectedServer);
            _dblIngredients.SetWidthHeight(350, 500);
            _dblIngredients.AddChild(stackPanel);

            _txtSearchAvailableIngredients.TextChanged += (sender, e) =>
            {
                var search = _txtSearchAvailableIngredients.Text?.ToLower();
                // A null or empty search clears the filter and shows all rows. Otherwise a row is
                // shown when its Ingredient or its Code contains the lowercased text, ignoring
                // case. For example, "mo" matches Code "MOZ". A null Ingredient or Code simply
                // fails that half of the test.
                _dblIngredients.LeftListView.Items.Filter = search.IsNullOrEmpties() ? null : new Predicate<object>(o =>
                {
                    var lvi = o as ListViewItemExtended<RestaurantIngredientModel>;
                    return lvi != null && ((lvi.Model.Ingredient?.ToLower().Contains(search) ?? false) || (lvi.Model.Code?.ToLower().Contains(search) ?? false));
                });
            };

            _txtSearchAssignedIngredients.TextChanged += (sender, e) =>
            {
                var search = _txtSearchAssignedIngredients.Text?.ToLower();
                // Applies the same case-insensitive match to the assigned list, so each list can
                // be filtered on its own.
                _dblIngredients.RightListView.Items.Filter = search.IsNullOrEmpties() ? null : new Predicate<object>(o =>
                {
                    var lvi = o as ListViewItemExtended<RestaurantIngredientModel>;
                    return lvi != null && ((lvi.Model.Ingredient?.ToLower().Contains(search) ?? false) || (lvi.Model.Code?.ToLower().Contains(search) ?? false));
                });
            };

            _grpSelectedIngredientDetail = stackPanel.AddGroupBox(_Labels.Labels.IngredientDetail, GroupBoxDictionary.Red);
            // The detail group stays disabled until exactly one assigned ingredient is selected.
            _grpSelectedIngredientDetail.IsEnabled = false;

            var panelDetail = _grpSelectedIngredientDetail.AddWrapPanel(WrapPanelDictionary.ChildWrapPanel);

            _dblSelectedIngredientQuantity = panelDetail.AddDoubleUpDown(_Labels.Labels.Quantity, DoubleUpDownDictionary.Default, LabelDictionary.ControlsOnGroupBoxBig);
            // With DefaultValue set to null, the quantity box can show an empty value when a
            // record has no quantity.
            _dblSelectedIngredientQuantity.DefaultValue = null;

            _cmbSelectedIngredientMaterialType = panelDetail.AddComboBox(_Labels.Labels.MaterialType, LabelDictionary.ControlsOnGroupBoxBig);
            _cmbSelectedIngredientMaterialType.AddSourceEnum(typeof(MaterialType), true);

            _chkSelectedIngredientRemovable = panelDetail.AddCheckBox(_Labels.Labels.IsRemovable, LabelDictionary.ControlsOnGroupBoxBig);

            _btnIngredientMoveUp = new Button
            {
                Content = "▲",
                Width = 40,
                Margin = new Thickness(10, 0, 0, 0),
                Style = CiD.GetStyle("ButtonPopUpDoubleList")
            };
            _btnIngredientMoveUp.AddChild(panelDetail);
            _btnIngredientMoveUp.Click += btnIngredientMoveUp_Click;

            _btnIngredientMoveDown = new Button
            {
                Content = "▼",
                Width = 40,
                Margin = new Thickness(5, 0, 0, 0),
                Style = CiD.GetStyle("ButtonPopUpDoubleList")
            };
            _btnIngredientMoveDown.AddChild(panelDetail);
            _btnIngredientMoveDown.Click += btnIngredientMoveDown_Click;

            _dblIngredients.RightListView.SelectionChanged += dblIngredientsRight_SelectionChanged;

            _dblSelectedIngredientQuantity.ValueChanged += (sender, e) =>
            {
                // An edit is stored only while an ingredient is selected and has a record. The
                // selection handler creates that record, so edits land in the map and not in the
                // list models.
                if (_selectedIngredientId.HasValue && _ingredientRecipeOverrides.TryGetValue(_selectedIngredientId.Value, out var model))
                {
                    model.Quantity = _dblSelectedIngredientQuantity.Value;
                }
            };

            _cmbSelectedIngredientMaterialType.SelectionChanged += (sender, e) =>
            {
                if (_selectedIngredientId.HasValue && _ingredientRecipeOverrides.TryGetValue(_selectedIngredientId.Value, out var model))
                {
                    model.MaterialType = _cmbSelectedIngredientMaterialType.SelectedValue.ToIntOrNull().ToEnumOrNull<MaterialType>();
                }
            };

            _chkSelectedIngredientRemovable.Click += (sender, e) =>
            {
                if (_selectedIngredientId.HasValue && _ingredientRecipeOverrides.TryGetValue(_selectedIngredientId.Value, out var model))
                {
                    // A null checkbox state is stored as removable.
                    model.IsRemovable = _chkSelectedIngredientRemovable.IsChecked ?? true;
                }
            };
        }

        private void dblIngredientsRight_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Details load only when exactly one assigned row is selected. Selecting several rows,
            // or none, clears the selection and disables the group.
            if (_dblIngredients.RightListView.SelectedItems.Count == 1 && _dblIngredients.RightListView.SelectedItem is ListViewItemExtended<RestaurantIngredientModel> li)
            {
                // The selected ID is set before the controls are filled. Filling them fires the
                // value handlers, which then write the same values back into this record instead
                // of the previous one.
                _selectedIngredientId = li.Model.ID;

                if (!_ingredientRecipeOverrides.TryGetValue(li.Model.ID, out var rec))
                {
                    // An ingredient with no recipe line yet gets a record built from the
                    // ingredient's own quantity and material type, marked removable.
                    rec = new RestaurantItemIngredientModel
                    {
                        IngredientId = li.Model.ID,
                        Quantity = li.Model.Quantity,
                        MaterialType = li.Model.MaterialType,
                        IsRemovable = true
                    };
                    _ingredientRecipeOverrides[li.Model.ID] = rec;
                }

                _dblSelectedIngredientQuantity.Value = rec.Quantity;
                _cmbSelectedIngredientMaterialType.SelectedValue = rec.MaterialType?.ToInt();
                _chkSelectedIngredientRemovable.IsChecked = rec.IsRemovable;
                _grpSelectedIngredientDetail.IsEnabled = true;

                // Quantity and material type can be edited only when the ingredient's ItemId is
                // set. The removable checkbox stays enabled either way.
                var hasParent = li.Model.ItemId != null;
                _dblSelectedIngredientQuantity.IsEnabled = hasParent;
                _cmbSelectedIngredientMaterialType.IsEnabled = hasParent;
            }
            else
            {
                _selectedIngredientId = null;
                _grpSelectedIngredientDetail.IsEnabled = false;
            }
        }

        private void btnIngredientMoveUp_Click(object sender, RoutedEventArgs e) => moveSelectedIngredient(-1);
        private void btnIngredientMoveDown_Click(object sender, RoutedEventArgs e) => moveSelectedIngredient(1);

        /// <summary>
        /// Moves the single selected assigned ingredient by one place, with -1 for up and +1 for
        /// down. For example, the item at index 2 moved up goes to index 1. A move past either end
        /// does nothing.
        /// </summary>
        private void moveSelectedIngredient(int direction)
        {
            var models = _dblIngredients.GetRightData();
            var list = _dblIngredients.RightListView;
            if (list.SelectedItems.Count != 1 || !(list.SelectedItem is ListViewItemExtended<RestaurantIngredientModel> item)) return;

            // The model list from GetRightData and the view items are reordered separately, each
            // with its own bounds check.
            var modelIndex = models.IndexOf(item.Model);
            var modelNewIndex = modelIndex + direction;
            if (modelIndex < 0 || modelNewIndex < 0 || modelNewIndex >= models.Count) return;

            models.RemoveAt(modelIndex);
            models.Insert(modelNewIndex, item.Model);

            var viewIndex = list.Items.IndexOf(item);
            var viewNewIndex = viewIndex + direction;
            if (viewIndex < 0 || viewNewIndex < 0 || viewNewIndex >= list.Items.Count) return;

            list.Items.RemoveAt(viewIndex);
            list.Items.Insert(viewNewIndex, item);
            // Removing and reinserting the view item drops its selection, so it is selected again
            // so the details stay bound and the move can be repeated.
            list.SelectedItem = item;
        }
        private void goToSellPromo(PromoType promoType, SellPromoChild? sellPromoChild)
        {
            try
            {
                // Nothing is opened when there is no child promo link.
                if (sellPromoChild == null)
                    return;

                // Loads the linked promo with its lines by ID. If the search finds nothing, a null
                // model is passed on to the wizard.
                var filter = new SellPromoFilter(promoType) { WithLine = true, IsOrLogic = false, ID = sellPromoChild.SellPromoID };

                SellPromoModel? sellPromoModel = _service.GetSellPromos(filter)?.SellPromoModels?.FirstOrDefault();


                // Buy promos open the buy wizard, and every other promo type opens the sell
                // wizard. Both are opened through OpenWindowsAfterClose.
                if (promoType == PromoType.Buy)
                    OpenWindowsAfterClose(typeof(Wizard_SellPromoBuy), new object[] { _client, sellPromoModel, _Labels.Labels.EditSellPromoBuy, _Labels.Labels.SellPromo_Img.ToBitmap(), _service });
                else
                    OpenWindowsAfterClose(typeof(Wizard_SellPromoSell), new object[] { _client, sellPromoModel, _Labels.Labels.EditSellPromoBuy, _Labels.Labels.SellPromo_Img.ToBitmap(), _service });

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void onSelectValueChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmb = sender as ComboBox;

            if (cmb != null)
            {
                var line = _dtgBillOfMaterials.SelectedItem as BillOfMaterialModel;
                if (line != null)
                {
                    // Applies the combo value to the selected bill-of-materials line. A null or
                    // unparsable value falls back to Ingredient.
                    line.MaterialType = cmb.SelectedValue.ToIntOrNull().ToEnumOrNull<MaterialType>() ?? MaterialType.Ingredient;
                }
            }
        }

        /// <summary>
        /// A right click removes the item image and restores the placeholder.
        /// </summary>
        private void btnImgItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _currModel.Image = null;
            _btnImgItem.Image.Source = _Labels.Labels.AddImg_Img.ToBitmapSource();
        }

        private void btnImgItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var file = FileHelper.GetFileName("Image Files(*.BMP;*.JPG;*.PNG)|*.BMP;*.JPG;*.PNG|All files (*.*)|*.*", 1);
                if (!file.IsNullOrEmpties() && System.IO.File.Exists(file))
                {
                    var value = System.IO.File.ReadAllBytes(file);
                    // The reduced bytes are what get stored on the model and shown, not the
                    // original file.
                    value = ImageHelper.ReduceImage(value, 0.75, 100 * 1024);
                    _currModel.Image = value;
                    _btnImgItem.Image.Source = value.ToBitmapSource();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        private void dtgBillOfMaterials_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F1 on a bill-of-materials row opens an item search prefilled with the main item
                // text. The row's material is replaced only when the dialog returns true.
                if (e.Key == Key.F1)
                {
                    e.Handled = true;
                    if (sender is DataGrid dtg && dtg.SelectedItem is BillOfMaterialModel row)
                    {
                        var wiz = new DiscoveryItem(System.Windows.Controls.SelectionMode.Single, _client, _txtMainItem.Text);
                        wiz.ShowEx();
                        if (wiz == null) return;
                        if (wiz.DialogResult ?? false)
                        {
                            updateLineBillOfMaterial(row, new ItemModel(wiz.SelectedItem));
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
        /// A null item becomes an empty ItemModel instead of null. DataChanged then refreshes the
        /// row's bindings.
        /// </summary>
        private void updateLineBillOfMaterial(BillOfMaterialModel row, ItemModel? item)
        {
            if (item == null)
                row.ItemMaterial = new ItemModel();
            else
                row.ItemMaterial = item;


            row.DataChanged();

        }

        private void dtgBillOfMaterials_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Runs only when a row edit is committed. Cancelling keeps the row in edit mode until
            // it is valid.
            if (e.EditAction == DataGridEditAction.Commit && e.Row.Item is BillOfMaterialModel riga)
            {
                // A line is rejected in these cases: it has no material or material ID 0, the
                // material is a service, a Raw line's material is not sold Increased, or an
                // Ingredient line's material is not Decremental or has a fractional quantity. For
                // example, 1.5 % 1 = 0.5 is rejected and 2.0 is accepted.
                if (riga.ItemMaterial == null || riga.ItemMaterial.ID == 0 || riga.ItemMaterial.ItemsType == ItemsType.Service ||
                     (riga.MaterialType == MaterialType.Raw && riga.ItemMaterial.SellType != StandardHelper.Enum.SellType.Increased)
                            || (riga.MaterialType == MaterialType.Ingredient && (riga.ItemMaterial.SellType != StandardHelper.Enum.SellType.Decremental || riga.Quantity % 1 > 0)))
                {
                    new PopUp(TypePopUp.Info, _Labels.Labels.LineNotValid).ShowEx();
                    e.Cancel = true;
                }
            }

        }

        private void dtgPlu_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit || !(e.Row.Item is PluModel riga))
                return;

            // `_pluAccettati` remembers, per row, the last (BalanceID, PLU) pair that passed the
            // check. Rows whose pair has not changed skip the check and the service call.
            var corrente = (riga.BalanceID, riga.PLU);

            bool haGiaAccettato = _pluAccettati.TryGetValue(riga, out var accettato);
            if (haGiaAccettato && accettato.Equals(corrente))
                return; // riga non modificata dall'ultima volta

            if (pluLiberoOConfermato(riga))
            {
                _pluAccettati[riga] = corrente;
                return;
            }

            // A rejected pair is rolled back. For example, a row accepted as (3, 15) and then
            // edited to a taken (3, 20) that the user declines goes back to (3, 15). A row never
            // accepted gets PLU 0 instead.
            if (haGiaAccettato)
            {
                riga.BalanceID = accettato.BalanceId;
                riga.PLU = accettato.Plu;
            }
            else
            {
                riga.PLU = 0;
            }
            riga.DataChanged();
        }

        /// <summary>
        /// Returns true when the pair may be kept. That is the case when the balance or PLU is zero
        /// or negative, when the pair belongs to this item or was already confirmed, when no other
        /// item owns it, or when the user accepts the warning.
        /// </summary>
        private bool pluLiberoOConfermato(PluModel riga)
        {
            if (riga.BalanceID <= 0 || riga.PLU <= 0)
                return true;

            var chiave = (riga.BalanceID, riga.PLU);
            if (_pluDellArticolo.Contains(chiave) || _pluConfermati.Contains(chiave))
                return true;

            var proprietario = articoloConPlu(riga.BalanceID, riga.PLU);
            if (proprietario == null)
                return true;

            // The warning names the balance by its description, falling back to the numeric ID
            // when the balance list lacks it.
            string listino = _balances?.FirstOrDefault(f => f.ID == riga.BalanceID)?.Balance ?? riga.BalanceID.ToString();
            var popup = new PopUp(TypePopUp.Warning_YesNo, string.Format(_Labels.Labels.PluUsedByOtherItem, riga.PLU, listino, proprietario.ItemCode + " " + proprietario.Description));
            popup.ShowEx();
            if (!(popup.DialogResult ?? false))
                return false;

            // An accepted conflict is remembered, so the same pair does not prompt again on later
            // rows or edits.
            _pluConfermati.Add(chiave);
            return true;
        }

        private ItemModel? articoloConPlu(long balanceId, int plu)
        {
            var parsePar = new StandardHelper.Helper.ParseCodePluModel { IsPlu = true, Plu = plu, Balance = new BalanceModel { ID = balanceId } };
            var item = _service.GetItemPlu(parsePar)?.ItemModels?.FirstOrDefault();
            // A PLU owned by the current item counts as free, so the item never conflicts with its
            // own codes.
            if (item == null || item.ID == _currModel.ID)
                return null;

            return item;
        }

        private void colItemMatCode_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox txtBox && !txtBox.Text.IsNullOrEmpties())
            {
                // The trimmed text is tried first as a barcode, then as an item code. If both
                // fail, the line gets an empty material, which commit validation then rejects.
                var itemCodeBarcode = txtBox.Text.Trim();
                var line = _dtgBillOfMaterials.CurrentItem as BillOfMaterialModel;
                if (line != null)
                {
                    ItemModel? item = _service.GetItem(new ItemsFilter(false, false, false) { Barcode = itemCodeBarcode })
                        .ItemModel;
                    if (item == null)
                    {
                        item = _service
                            .GetItem(new ItemsFilter(false, false, false) { ItemCode = itemCodeBarcode }).ItemModel;
                    }

                    updateLineBillOfMaterial(line, item);
                }
            }
        }

        private void _btnRemoveMainItem_Click(object sender, RoutedEventArgs e)
        {
            // Clears the main item on the model and both text boxes together, so the screen and
            // the model stay in step.
            _currModel.MainItem = null;
            _txtMainItem.Text = null;
            _txtMainItemDesc.Text = null;
        }

        private void _btnGetMainItem_Click(object sender, RoutedEventArgs e)
        {
            var ricerca = new DiscoveryItem(System.Windows.Controls.SelectionMode.Single, _client, _txtMainItem.Text);
            ricerca.ShowEx();
            // Nothing changes if the search closes without a selection.
            if (ricerca.SelectedItem == null)
                return;

            var item = ricerca.SelectedItem;
            if (item != null)
                setMainItem(item);
        }

        private void txtMainItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Looks up the main item by the typed code. A code that finds nothing passes null
                // on to setMainItem, and any exception is logged.
                var item = _service.GetItem(new ItemsFilter(false, false, false) { ItemCode = _txtMainItem.Text });
                setMainItem(item?.ItemModel);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Converts the view model to an ItemModel. A null is cast to ItemModel? so the call goes
        /// to the other overload instead of back into this one.
        /// </summary>
        private void setMainItem(Common.Model.View.ViewItemModel item)
        {
            if (item != null)
                setMainItem(new ItemModel(item));
            else
                setMainItem((ItemModel?)null);
        }

    }
}
