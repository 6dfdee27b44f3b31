/*
 * Shows a searchable, virtualized grid of item references for one supplier and an optional
 * warehouse, and hands the chosen rows back to the caller. The provider gets `getFilter` as a
 * callback, so the filter is rebuilt from the text box each time the repeater refreshes: on load,
 * on the Search button and on Enter in the filter box. A double-click closes the window with
 * `DialogResult` true. The selection-changed handler keeps `SelectedItem` current.
 * `setSelectedRows` copies the checked rows into `SelectedItem` or `SelectedItems`, depending on
 * the selection mode.
 */
using Client.ObjectProviders;

using Client.Services;

using Xceed.Wpf.Toolkit;

namespace ClientModule.CS_ObjectProviders.Discovery;

using Common.Helper.Extention;

using Common.MessageDictionary;

using Common.Model.Filter;

using Common.Model.View;

using Common.StringFormat;

using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;

using _Labels = NerpLabels._Labels.Labels;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

/// <summary>
///     Interaction logic for DiscoveryItemReference.xaml
/// </summary>
public partial class DiscoveryItemReference
{
  /// <summary>
  /// Created in the constructor and nulled in `OnDispose`, so the handlers that call `Refresh` are
  /// only valid between those two points.
  /// </summary>
  private VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<ViewItemReferenceModel>        _virtualNavigator;
  private VisualApplicationFramework.Controls.Virtualization.IItemsProvider<ViewItemReferenceModel> _provider;
  /// <summary>
  /// Both ids are copied into every filter that `getFilter` builds; a null warehouse id is passed
  /// through unchanged.
  /// </summary>
  private long                                         _suppId;
  private long? _warehouseId;

  public DiscoveryItemReference(SelectionMode selectionMode, CR_ClientManagerService.ClientManagerService clientManager, long suppId, long? warehouseId, string startFilter)
  {
    InitializeComponent();

    this._suppId = suppId;
    this._warehouseId = warehouseId;
    this.DiscoveryInit(selectionMode, _Labels.DiscoveryItemReferences);
    // The null-conditional leaves the text box null rather than throwing when no start filter is
    // given.
    this.Filter.Text = startFilter?.Trim();

    // The filter is passed as a delegate rather than a value, so every fetch reads the current
    // text box contents instead of the start filter.
    this._provider = new ViewItemReferencesProvider(new Service(clientManager), this.getFilter);

    // `InitColumnsBinding` is handed over as the column builder, and the last argument turns on
    // multi-row selection only for `SelectionMode.Multiple`.
    this._virtualNavigator = new VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<ViewItemReferenceModel>(this._provider
                                                                                                           , this.InitColumnsBinding
                                                                                                           , 100,
                                                                                                           selectionMode == SelectionMode.Multiple);

    // The repeater is added as the last child, so this makes it take all the space left in the
    // panel.
    this.MainDockPanel.LastChildFill = true;

    this.MainDockPanel.Children.Add(this._virtualNavigator);
    this._virtualNavigator.OnMouseDoubleClick += this.virtualNavigator_OnMouseDoubleClick;
    this._virtualNavigator.OnSelectionChanged += this.virtualNavigator_OnSelectionChanged;
    this.Filter.PreviewKeyDown                += filterPreviewKeyDown;
    this.Button_Search.Click                  += btnSearch_Click;
    this.Loaded                               += onLoaded;
  }

  protected override object GetVirtualNavigator()
  {
    return this._virtualNavigator;
  }

  public ViewItemReferenceModel SelectedItem { get; set; }

  public ViewItemReferenceModel[] SelectedItems { get; set; }

  private  void btnSearch_Click(object sender, RoutedEventArgs e)
  {
    this._virtualNavigator.Refresh();
  }
  
  private void onLoaded(object sender, RoutedEventArgs e)
  {
    this._virtualNavigator.Refresh();
  }

  /// <summary>
  /// Reads the text through `Dispatcher.Invoke` because a WPF control can only be read on its own
  /// thread, which lets the provider call this from any thread. The text is lowercased, and the one
  /// string is searched in description, item code, reference and barcode alike. A text of the form
  /// "p|&lt;number&gt;" is instead a PLU search with the text fields left null: "P|123" gives `Plu`
  /// 123, while "p|abc" or "a|b|c" stay plain text searches.
  /// </summary>
  private ViewItemReferenceFilter getFilter()
  {
    string? s = null;
    int?    plu = null;
    this.Dispatcher.Invoke(() =>
    {
      // When the box is missing or `IsNullOrEmpties` holds, `s` stays null and no text criterion
      // is set.
      if (this.Filter != null
       && !this.Filter.Text.IsNullOrEmpties())
        s = this.Filter.Text.ToLower();
    });

    if (s != null && s.Contains("|"))
    {
      string[] substrings = s.Split('|');
      if (substrings.Length == 2
       && substrings[0] == "p"
       && int.TryParse(substrings[1], out int result))
      {
        plu = result;
        s = null;
      }
    }

    return new ViewItemReferenceFilter(_suppId, this._warehouseId, true, false)
           {
             Plu = plu, Description = s, ItemCode = s, Reference = s, Barcode = s
           };
  }

  /// <summary>
  /// In `Multiple` mode a fixed 30-pixel checkbox column bound to "Selected" comes first and is
  /// wired to the base `SelectorHandler`. The remaining columns share the leftover width by star
  /// weights 2, 2, 3.5, 1, 1.5, 1.5, 1 and 1.5, which add up to 14. Description therefore gets
  /// 3.5/14, or 25%, of that width.
  /// </summary>
  private void InitColumnsBinding(DataGrid gridView)
  {
    MessageDictonaryManager MDM = MessageDictonaryManager.Instance();
    if (base.SelectionMode == SelectionMode.Multiple)
    {
      base.SelectorColumn = new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, base.SelectorHandler);
      gridView.Columns.Add(base.SelectorColumn);
    }

    gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("Reference"
                                                                                              , _Labels.Reference
                                                                                              , new DataGridLength(2, DataGridLengthUnitType.Star)
                                                                                              , true));
    gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("ItemCode"
                                                                                              , _Labels.ItemCode
                                                                                              , new DataGridLength(2, DataGridLengthUnitType.Star)
                                                                                              , true));

    gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("Description"
                                                                                              , _Labels.Description
                                                                                              , new DataGridLength(3.5, DataGridLengthUnitType.Star)
                                                                                              , true));
    // The Quantity property is shown under the stock label with two-digit numeric formatting.
    gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("Quantity"
                                                                                              , _Labels.Stock
                                                                                              , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                                                              , true, LR_StringFormat.Numeric2Digit));
    gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("ListPrice"
                                                                                              , _Labels.ListPrice
                                                                                              , new DataGridLength(1.5, DataGridLengthUnitType.Star)
                                                                                              , true, LR_StringFormat.CurrencyDateGridColumn));

    gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("LastPrice"
                                                                                              , _Labels.LastPrice
                                                                                              , new DataGridLength(1.5, DataGridLengthUnitType.Star)
                                                                                              , true, LR_StringFormat.CurrencyDateGridColumn));

    // A promo flag column with no handler, so it is not wired to selection like the selector
    // column.
    gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridCheckBoxColumnCustom("InPromoBuy"
                                                                                        , _Labels.Promo
                                                                                        , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                                                        , true, false, gridView, null));
    gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("PricePromoBuy"
                                                                                              , _Labels.PricePromo
                                                                                              , new DataGridLength(1.5, DataGridLengthUnitType.Star)
                                                                                              , true, LR_StringFormat.CurrencyDateGridColumn));
  }

  /// <summary>
  /// `SelectedItem` is cleared first, so a double-click that is not on a model row leaves it null
  /// and keeps the window open. The close is queued through `BeginInvoke` at Input priority, so the
  /// current mouse event finishes before the window goes away.
  /// </summary>
  private void virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
  {
    this.SelectedItem = null;

    if (sender is DataGrid grid
     && grid.SelectedItem is ViewItemReferenceModel rowSelected)
    {
      this.SelectedItem = rowSelected;

      this.Dispatcher.BeginInvoke(() =>
      {
        this.DialogResult = true;
        this.Close();
      }, DispatcherPriority.Input);
    }
  }

  /// <summary>
  /// Mirrors the grid's current row into `SelectedItem`, and resets it to null when the selection
  /// is not a model row.
  /// </summary>
  private void virtualNavigator_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    this.SelectedItem = null;

    if (sender is DataGrid grid
     && grid.SelectedItem is ViewItemReferenceModel rowSelected)
      this.SelectedItem = rowSelected;
  }

  /// <summary>
  /// Enter runs the same search as the button; marking the event handled stops the key from
  /// reaching other handlers.
  /// </summary>
  private void filterPreviewKeyDown(object sender, KeyEventArgs e)
  {
    if (e.Key == Key.Return)
    {
      this._virtualNavigator.Refresh();
      e.Handled = true;
    }
  }

  /// <summary>
  /// Both outputs are reset first, so a caller sees null and an empty array when the navigator
  /// returns no rows. Single mode keeps only the first row, and multiple mode keeps all of them.
  /// </summary>
  protected override void setSelectedRows()
  {
    this.SelectedItem = null;
    this.SelectedItems = new ViewItemReferenceModel[] { };

    var selectedItems = this._virtualNavigator.GetSelectedRow();
    if (selectedItems != null)
    {
      if (this.SelectionMode == SelectionMode.Single)
        this.SelectedItem = selectedItems?.Cast<ViewItemReferenceModel>().First();
      else
        this.SelectedItems = selectedItems.Cast<ViewItemReferenceModel>().ToArray();
    }
  }

  /// <summary>
  /// Disposes the repeater and drops the references so the window no longer holds the grid or its
  /// provider.
  /// </summary>
  protected override void OnDispose()
  {
    this._virtualNavigator.Dispose();
    this._virtualNavigator = null;
    this._provider         = null;
  }

  protected override void OnFinalize() { }
}
