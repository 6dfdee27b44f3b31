using Client.Services;
using Common.Enum;
using Common.GlobalProperties;
using Common.Model;
using Common.Model.Filter;
using Common.Model.View;
using Common.Service.ServiceModel.LettureIa;
using SolteRel.Utility;
using NerpLabels._Labels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace Client.Modules._Documents.Wizard
{
  public partial class Wizard_SuppInvoice : PageAncestralHeaderDetail, IDestinazioneLetturaIa
  {
    #region XMLIMPORT

    private static readonly string[] _xmlSupportedTypes = { "TD01", "TD02", "TD04", "TD05", "TD06", "TD24", "TD25" };


    /// <summary>
    /// Matches the XML supplier against the registry (VAT number, fiscal code then
    /// society). When none is found, the supplier is created after confirmation.
    /// </summary>
    private SupplierModel findOrCreateXmlSupplier(Common.Helper.ElectronicInvoiceSupplier s, Common.Helper.ElectronicInvoice invoice, out bool created)
    {
      created = false;
      var all = _service.GetSuppliers(new SuppliersFilter("", null, false, false) { All = true }) ?? new SupplierModel[0];
      string vat = normalizeVat(s.VatNumber);
      string fiscalCode = normalizeVat(s.FiscalCode);

      // Empty keys never match, so a supplier without VAT number or fiscal code falls through to
      // the name search. The fiscal code is compared against the registry's VAT field.
      var found = all.FirstOrDefault(f => vat != "" && normalizeVat(f.VatNumber) == vat)
        ?? all.FirstOrDefault(f => fiscalCode != "" && normalizeVat(f.VatNumber) == fiscalCode);
      if (found != null) return found;

      // A match on society name alone is only reported, not confirmed: the user sees the VAT
      // number of the XML next to the registry name.
      found = all.FirstOrDefault(f => string.Equals(f.Society?.Trim(), s.Name?.Trim(), StringComparison.OrdinalIgnoreCase));
      if (found != null)
      {
        new PopUp(TypePopUp.Information, string.Format(Labels.XmlSupplierFoundByName, found.Society, s.VatCountry + s.VatNumber), this).ShowEx();
        return found;
      }

      string address = (s.Address + " - " + s.PostalCode + " " + s.City + " " + s.Province).Trim(' ', '-');
      var popUp = new PopUp(TypePopUp.Question, string.Format(Labels.XmlCreateSupplier, s.Name, s.VatCountry + s.VatNumber, address, invoice.Iban ?? ""), this);
      popUp.ShowEx();
      // Cancelling returns null with created false, which stops the import.
      if (popUp.DialogResult != true) return null;

      var nw = new SupplierModel()
      {
        Society = s.Name,
        VatNumber = s.VatNumber,
        IBAN = invoice.Iban,
        Country = s.Country ?? s.VatCountry ?? "IT",
        City = s.City,
        Province = s.Province,
        Address = s.Address,
        PostalCode = s.PostalCode,
        Email = s.Email,
        Tel = s.Phone,
        CreatedBy = GlobalProperty.Instance().User,
        CreationDate = DateTime.Now,
        UpdateBy = GlobalProperty.Instance().User,
        UpdateDate = DateTime.Now,
        Rebilling = false,
        RebillingForId = null,
        _IsImport = true
      };
      var result = _service.AddOrUpdateSupplier(nw);
      // An ID of zero means the server did not store the supplier.
      if (result == null || result.ID == 0)
      {
        new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this).ShowEx();
        return null;
      }
      created = true;
      return result;
    }

    /// <summary>
    /// An XML invoice already registered (same number and date) is a
    /// duplicate: importing it again would double the stock load.
    /// </summary>
    private bool xmlInvoiceAlreadyPresent(SupplierModel supplier, Common.Helper.ElectronicInvoice invoice)
    {
      var invoices = (_service.GetDocuments(new DocumentsFilter(false, DocumentType.SuppInvoice)
      {
        ExactCode = true,
        DocumentCode = invoice.Number,
        SupplierId = supplier.ID
      })?.DocumentsModels ?? new DocumentsModel[0])
        .Where(w => w.ID != _currModel.ID && (!invoice.Date.HasValue || w.Date.Date == invoice.Date.Value.Date))
        .ToArray();

      if (!invoices.Any()) return false;
      attention(string.Format(Labels.XmlInvoiceAlreadyPresent, invoice.Number, invoice.Date?.ToString("d") ?? ""));
      return true;
    }
    /// <summary>
    /// Locates the packing slips the invoice is made of (several DatiDDT entries
    /// or several lines each) and splits the invoice lines between them.
    /// </summary>
    private bool linkXmlPackingSlips(XmlImportState state)
    {
      var invoice = state.Invoice;
      var problems = new List<string>();

      if (invoice.Ddts.Any())
      {
        var ddts = _service.GetDocuments(new DocumentsFilter(false, DocumentType.SuppPackingSlip, false, true)
        {
          SupplierId = state.Supplier.ID
        })?.DocumentsModels ?? new DocumentsModel[0];

        foreach (var ddt in invoice.Ddts)
        {
          var doc = ddts
            .Where(w => normalizeDocNumber(w.DocumentCode) == normalizeDocNumber(ddt.Number)
              && (!ddt.Date.HasValue || w.Date.Date == ddt.Date.Value.Date))
            .OrderByDescending(o => o.Confirmed && !(o.Associated ?? false)) // a not linked one first
            .FirstOrDefault();

          // Unknown slips do not block the import; only confirmed-state or association problems
          // do.
          if (doc == null)
          {
            // Not registered yet: its lines stay as imported lines.
            state.Missing.Add(ddt);
            continue;
          }
          if (!doc.Confirmed)
          {
            problems.Add(string.Format(Labels.XmlPackingSlipNotConfirmed, ddtText(ddt)));
            continue;
          }
          if (doc.Associated ?? false)
          {
            problems.Add(string.Format(Labels.XmlPackingSlipAssociated, ddtText(ddt)));
            continue;
          }
          // Two DatiDDT entries can resolve to the same slip; it is linked once, with the first
          // entry's line numbers.
          if (!state.Linked.Any(a => a.Document.ID == doc.ID))
            state.Linked.Add((ddt, doc));
        }
      }

      // Any single problem aborts the whole link, even if other slips were found.
      if (problems.Any())
      {
        attention(string.Format(Labels.XmlPackingSlipProblem, string.Join(Environment.NewLine, problems)));
        return false;
      }

      // A delivery whose lines are not in the XML covers all the lines:
      // none of them is imported.
      bool linesMissingInXml = state.Linked.Any(a => !a.Ddt.LineNumbers.Any());

      // XML lines already covered by a linked delivery (imported against it).
      var covered = linesMissingInXml
        ? new HashSet<int>(invoice.Lines.Select(s => s.LineNumber))
        : new HashSet<int>(state.Linked.SelectMany(s => s.Ddt.LineNumbers));

      // Ambiguous when every line is taken as covered while some slips were not found: their lines
      // cannot be told apart from the linked ones.
      state.Ambiguous = linesMissingInXml && state.Missing.Any();
      state.LinesToImport = invoice.Lines.Where(w => !covered.Contains(w.LineNumber)).ToList();
      return true;
    }


    /// <summary>
    /// Selects the supplier of an XML import, refreshing the selector first when
    /// requested.
    /// </summary>
    private void selectXmlSupplier(SupplierModel supplier, bool refresh)
    {
      if (refresh) (_cmbSupplier as VirtualComboBox<SupplierModel>)?.Refresh();
      _cmbSupplier.SelectedValue = supplier.ID;
      // Assigned only on change, so reselecting the same supplier does not reset the model's
      // supplier data.
      if (_currModel._suppId != supplier.ID) _currModel.Supplier = supplier;
    }

    /// <summary>
    /// A line with a service type, or without codes and quantity, is not goods:
    /// it's imported as an off-balance line.
    /// </summary>
    private static bool isXmlGoodsLine(Common.Helper.ElectronicInvoiceLine line)
    {
      if (!string.IsNullOrEmpty(line.ServiceType)) return false;
      // A quantity of zero with no codes is treated as a charge, not goods.
      return line.Codes.Any() || (line.Quantity.HasValue && line.Quantity.Value != 0);
    }

    private static double xmlLineAmount(Common.Helper.ElectronicInvoiceLine line)
    {
      // PrezzoTotale can be missing or zero (lines crediting a packing slip, free lines):
      // the vat, the discounts and the differences must count the real amount.
      return line.TotalPrice == 0 ? line.UnitPrice * (line.Quantity ?? 1) : line.TotalPrice;
    }

    /// <summary>
    /// Only 8, 12, 13 or 14 digit codes count as barcodes.
    /// </summary>
    private static bool isBarcode(string code) => System.Text.RegularExpressions.Regex.IsMatch(code ?? "", @"^(\d{8}|\d{12,14})$");

    /// <summary>
    /// The best code to record the line under the supplier catalogue: the first
    /// code that is not a barcode; otherwise any code of the line.
    /// </summary>
    private static string xmlSupplierCode(Common.Helper.ElectronicInvoiceLine line)
    {
      return line.Codes.Select(s => s.Value).FirstOrDefault(f => !isBarcode(f))
        ?? line.Codes.Select(s => s.Value).FirstOrDefault();
    }

    /// <summary>
    /// The codes of the line are looked for among the references of the supplier,
    /// then the barcodes among the barcodes of those references. Failing that, the
    /// item found by barcode without any reference is returned apart.
    /// </summary>
    private ViewItemReferenceModel matchXmlLine(Common.Helper.ElectronicInvoiceLine line, XmlImportState state, out ViewItemModel itemWithoutReference)
    {
      itemWithoutReference = null;
      var codes = line.Codes.Select(s => s.Value).Distinct().ToList();

      // Every code, barcodes included, is first tried as a supplier reference; barcode lookups
      // only follow when none matches.
      foreach (var code in codes)
      {
        var viiRef = _service.GetViewItemReference(state.Supplier.ID, state.WarehouseId, code, null, null, null);
        if (viiRef != null) return viiRef;
      }
      foreach (var code in codes.Where(isBarcode))
      {
        var viiRef = _service.GetViewItemReference(state.Supplier.ID, state.WarehouseId, null, null, code, null);
        if (viiRef != null) return viiRef;
      }
      foreach (var code in codes.Where(isBarcode))
      {
        var viiTemp = _service.GetViewItem(null, "", code);
        if (viiTemp != null)
        {
          itemWithoutReference = viiTemp;
          // Only the first barcode that finds an item is used.
          break;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the supplier reference of an item found without one; when missing,
    /// records the supplier's own code (or the item code) as a new reference.
    /// </summary>
    private ViewItemReferenceModel referenceForItem(Common.Helper.ElectronicInvoiceLine line, ViewItemModel item, XmlImportState state)
    {
      var viiRef = _service.GetViewItemReference(state.Supplier.ID, state.WarehouseId, null, item.ItemCode, null, null);
      if (viiRef != null) return viiRef;

      string supplierCode = xmlSupplierCode(line) ?? item.ItemCode;
      var nwRef = new SupplierReferenceModel()
      {
        CreatedBy = GlobalProperty.Instance().User,
        CreationDate = DateTime.Now,
        InPromo = false,
        ItemCode = item.ItemCode,
        Reference = supplierCode,
        UpdateBy = GlobalProperty.Instance().User,
        UpdateDate = DateTime.Now,
        AvgPrice = 0,
        SupplierId = state.Supplier.ID,
        ItemID = item.ID,
        LastPrice = 0,
        ListPrice = 0,
        PricePromo = 0
      };
      if (_service.AddSuppReference(nwRef)?.SupplierReferenceModel == null)
      {
        Common.Helper.Logger.Warning("XML import: supplier reference '" + supplierCode + "' not created for item " + item.ItemCode);
        return null;
      }
      // Re-read by the new reference so the returned model carries the warehouse data; it can
      // still be null.
      return _service.GetViewItemReference(state.Supplier.ID, state.WarehouseId, supplierCode, null, null, null);
    }

    /// <summary>First significant word of the text: what the dictionary search starts from.</summary>
    private static string discoveryStartFilter(Common.Helper.ElectronicInvoiceLine line)
    {
      return (line.Description ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
        .FirstOrDefault(f => f.Length >= 3) ?? "";
    }

    private DocumentLinesModel xmlLineToDocLine(Common.Helper.ElectronicInvoiceLine x, XmlImportState state)
    {
      // Sign is applied before the type is chosen, so a negative amount turns an item into a
      // credited item.
      double amount = xmlLineAmount(x) * state.Sign;
      bool goods = isXmlGoodsLine(x);
      // Rounded to cents, so 0.004 counts as zero.
      bool zero = Math.Round(amount, 2) == 0;
      // A zero-amount line only enters when it is goods and correlates.
      if (zero && (!goods || !state.Matched.ContainsKey(x))) return null;

      var docLine = new DocumentLinesModel()
      {
        DocLineType = goods
          ? (zero ? DocumentLineType.Free : (amount > 0 ? DocumentLineType.Item : DocumentLineType.CreditedItem))
          : (amount > 0 ? DocumentLineType.OffBalance : DocumentLineType.CreditOffBalance),
        Quantity = Math.Abs(x.Quantity ?? 1),
        BaseUnitPrice = Math.Abs(x.UnitPrice),
        DiscountApplyed = xmlDiscounts(x),
        VatValue = Math.Round(x.VatRate / 100, 4), // FatturaPA aliquota travels in percentage
        Description = x.Description
      };
      // A quantity of zero would make the unit price recomputation below divide by zero.
      if (docLine.Quantity == 0) docLine.Quantity = 1;

      if (goods && state.Matched.TryGetValue(x, out var viiRef))
      {
        (bool ok, ItemVariantStockModel defVariant) = UtilityModules.GetItemVariants(viiRef, _service, _client, true, null);
        // When variants are not resolved the line stays an unlinked goods line with the XML
        // description.
        if (ok)
        {
          viiRef.setItemVariantStock(defVariant);
          docLine.ItemId = viiRef.ItemId;
          docLine.ItemCode = viiRef.ItemCode;
          docLine.ItemReferenceId = viiRef.ID;
          docLine.ItemReference = viiRef.Reference;
          docLine.Description = viiRef.Description;
          docLine._sellPrice = viiRef.Price;
          docLine._lastCost = viiRef.LastPrice;
          docLine.UM = viiRef.UM;
          docLine.Variant1 = viiRef.SelectedVariant?.ItemVariantLine1ID;
          docLine.Variant2 = viiRef.SelectedVariant?.ItemVariantLine2ID;
        }
      }

      if (goods)
      {
        // Unmatched goods keep the supplier code so they can be linked later.
        if (!docLine.ItemId.HasValue) docLine.ItemReference = xmlSupplierCode(x);
        docLine.Lot = x.Lot;
        docLine.Expiration = x.Expiration;
      }

      // When the computed net total differs from the XML amount,
      // the unit price is recomputed from it without discounts.
      updateRow(docLine);
      // Example: quantity 3, unit 10, discount "10%" gives 27; if the XML says 26.50, the unit
      // price becomes 8.8333 with no discount. Differences below a cent are kept.
      if (Math.Abs(Math.Abs(docLine.TotalLineNoVat) - Math.Abs(amount)) >= 0.01 && docLine.Quantity > 0)
      {
        docLine.BaseUnitPrice = Math.Abs(amount) / docLine.Quantity;
        docLine.DiscountApplyed = "";
        updateRow(docLine);
      }
      return docLine;
    }

    /// <summary>
    /// Discounts and increases of the line joined by "+": an increase carries
    /// a leading "-".
    /// </summary>
    private static string xmlDiscounts(Common.Helper.ElectronicInvoiceLine x)
    {
      var applied = new List<string>();
      foreach (var d in x.Discounts)
      {
        // An increase is written as a negative discount, e.g. "10%+-2" for a 10% discount and a 2
        // increase.
        string increase = d.Increase ? "-" : "";
        // A percentage wins over an amount; entries with both zero or missing are skipped.
        if (d.Percent != null && d.Percent != 0)
          applied.Add(increase + d.Percent.Value.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture) + "%");
        else if (d.Amount != null && d.Amount != 0)
          applied.Add(increase + d.Amount.Value.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture));
      }
      return string.Join("+", applied);
    }

    private void attention(string msg) => new PopUp(TypePopUp.Attention, msg, this).ShowEx();
    private static string ddtText(Common.Helper.ElectronicInvoiceDdt ddt)
    {
      return ddt.Date.HasValue ? ddt.Number + " (" + ddt.Date.Value.ToString("d") + ")" : ddt.Number;
    }

    private static string normalizeVat(string vat)
    {
      string s = System.Text.RegularExpressions.Regex.Replace(vat ?? "", @"\s", "").ToUpperInvariant();
      // A two-letter country prefix followed only by digits is dropped, so "IT 01234567890" and
      // "01234567890" compare equal. A fiscal code with letters past the prefix is kept whole.
      if (s.Length > 2 && char.IsLetter(s[0]) && char.IsLetter(s[1])
        && s.Skip(2).All(char.IsDigit)) s = s.Substring(2);
      return s;
    }

    /// <summary>An invoice reference often carries separators or zero fill: compare them alike.</summary>
    private static string normalizeDocNumber(string number)
    {
      // Letters, digits, case and leading zeros alone decide equality: "DDT-0012/a" and "12A" both
      // become "12A". An all-zero number becomes empty.
      return System.Text.RegularExpressions.Regex.Replace(number ?? "", @"[^A-Za-z0-9]", "").ToUpperInvariant().TrimStart('0');
    }
    #endregion XMLIMPORT

    /// <summary>
    /// Apre la finestra di caricamento di un documento da leggere con l'IA.
    /// </summary>
    private void btnLeggiIa_Click(object sender, RoutedEventArgs e)
    {
      new LetturaIaDocumento(this).Avvia();
    }

    /// <summary>
    /// Riprende la lettura in attesa, se presente.
    /// </summary>
    private void riprendiLetturaIa()
    {
      var lettura = _letturaIaInAttesa;
      // Cleared before resuming so the same reading is never resumed twice.
      _letturaIaInAttesa = null;
      if (lettura != null)
        Dispatcher.BeginInvoke(new Action(() => new LetturaIaDocumento(this).Riprendi(lettura, _letturaIaDa)));
    }

    //Colonne informazioni documentali estratte dall'IA
    private void creaColonneIa()
    {
      LetturaIaGriglia.CreaColonne(_dtgLine, out _colIaMotivo, out _colIaVerificata);
    }

    private void aggiornaColonneIa()
    {
      LetturaIaGriglia.AggiornaVisibilita(_dtgLine.ItemsSource?.Cast<DocumentLinesModel>(), _colIaMotivo, _colIaVerificata, _currModel.Confirmed);
    }

    #region Contratto IDestinazioneLetturaIa
    Window IDestinazioneLetturaIa.Finestra => this;
    Service IDestinazioneLetturaIa.Servizio => _service;
    CR_ClientManagerService.ClientManagerService IDestinazioneLetturaIa.Client => _client;
    DocumentsModel IDestinazioneLetturaIa.Documento => _currModel;
    DocumentType IDestinazioneLetturaIa.TipoScheda => DocumentType.SuppInvoice;
    /// <summary>Vero se la griglia contiene gia' righe.</summary>
    bool IDestinazioneLetturaIa.HaRighe => _dtgLine.ItemsSource != null && _dtgLine.ItemsSource.Cast<DocumentLinesModel>().Any();
    void IDestinazioneLetturaIa.ImpostaFornitore(SupplierModel fornitore, bool appenaCreato) => selectXmlSupplier(fornitore, appenaCreato);
    void IDestinazioneLetturaIa.AggiornaRiga(DocumentLinesModel riga) => updateRow(riga);
    void IDestinazioneLetturaIa.MostraRighe(List<DocumentLinesModel> righe)
    {
      _currModel.DocLinesModel = righe;
      // Reset to null first so the grid rebinds even when the list instance is unchanged.
      _dtgLine.ItemsSource = null;
      _dtgLine.ItemsSource = _currModel.DocLinesModel;
      updateHeader();
      _currModel.DataChanged();
      aggiornaColonneIa();
    }
    void IDestinazioneLetturaIa.CompilaRigaBolla(DocumentLinesModel riga, DocumentsModel bolla) => updateLineFromSuppPackingSlip(riga, bolla);
    void IDestinazioneLetturaIa.CaricaLetturaFatta(LeggiDocumentoIaResponse lettura, DocumentType da)
    {
      // Stored only; it is processed by riprendiLetturaIa.
      _letturaIaInAttesa = lettura;
      _letturaIaDa = da;
    }
    #endregion Contratto IDestinazioneLetturaIa
  }
}
