/*
 * Looks up an item by barcode, asks the user whether to associate a set of items with a supplier,
 * and creates a supplier reference for an item only when none already exists. The methods share no
 * state. ChiediAssociazione only reports the user's yes or no. Associa first looks for an existing
 * reference, then creates one and returns it as read back from the service.
 */
using Common.Helper;
using Common.Model;
using Common.Model.View;
using VisualApplicationFramework;
using NerpLabels;
using NerpLabels._Labels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Gestione dei codici articolo del fornitore (SupplierReference).
    /// </summary>
    internal static class CodiciFornitore
    {
        /// <summary>Numero massimo di articoli elencati nella domanda di associazione.</summary>
        private const int MaxArticoliElencati = 15;

        /// <summary>
        /// Articolo cercato per codice a barre (ViewItem).
        /// </summary>
        public static ViewItemModel ArticoloDalBarcode(Client.Services.Service service, string barcode)
        {
            // A blank or whitespace-only barcode returns null without calling the service.
            if (string.IsNullOrWhiteSpace(barcode))
                return null;
            try
            {
                return service.GetViewItem(null, "", barcode.Trim(), null);
            }
            catch (Exception ex)
            {
                // Any exception is logged and becomes null, so callers see a failure the same way
                // as an item that was not found.
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Chiede se associare al fornitore gli articoli indicati.
        /// Restituisce true solo se l'utente conferma.
        /// </summary>
        public static bool ChiediAssociazione(Window owner, ICollection<ViewItemModel> articoli)
        {
            // Removes duplicates by ID and keeps the first item of each ID; for example, three
            // items where two share ID 5 leave two.
            var distinti = articoli
                .GroupBy(s => ((Models)s).ID)
                .Select(s => s.First())
                .ToList();
            // An empty list after removing duplicates returns false without showing any popup.
            if (distinti.Count == 0)
                return false;

            // Lists at most MaxArticoliElencati items, one "code - description" line each.
            string elenco = string.Join(Environment.NewLine,
                distinti.Take(MaxArticoliElencati).Select(s => s.ItemCode + " - " + s.Description));
            // With 20 distinct items, 15 are listed and the "more" label is formatted with 5.
            if (distinti.Count > MaxArticoliElencati)
                elenco += Environment.NewLine +
                    string.Format(Labels.AssociateItemsMore, distinti.Count - MaxArticoliElencati);

            PopUp popUp = new PopUp(TypePopUp.YesNo,
                string.Format(Labels.AssociateItemsToSupplier, distinti.Count, Environment.NewLine, elenco),
                owner);
            popUp.ShowEx();
            // DialogResult is nullable, so closing the popup without choosing counts as a no.
            return popUp.DialogResult == true;
        }

        /// <summary>
        /// Crea la SupplierReference per l'articolo e il fornitore se non
        /// esiste già. Torna il riferimento fornitore valido per l'articolo,
        /// oppure null se l'associazione non è stata creata.
        /// </summary>
        public static ViewItemReferenceModel Associa(Client.Services.Service service, long supplierId, long warehouseId,
            ViewItemModel articolo, string codice = null)
        {
            try
            {
                // The lookup is by item code; if a reference is found it is returned unchanged, no
                // record is created and codice is ignored.
                var esistente = service.GetViewItemReference(supplierId, warehouseId, null, articolo.ItemCode, null, null);
                if (esistente != null)
                    return esistente;

                // The trimmed codice is used when it is given, otherwise the item's own code.
                string reference = string.IsNullOrWhiteSpace(codice) ? articolo.ItemCode : codice.Trim();
                var reference1 = new SupplierReferenceModel
                {
                    CreatedBy = Common.GlobalProperties.GlobalProperty.Instance().User,
                    CreationDate = DateTime.Now,
                    InPromo = false,
                    ItemCode = articolo.ItemCode,
                    Reference = reference,
                    UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User,
                    UpdateDate = DateTime.Now,
                    AvgPrice = 0,
                    SupplierId = supplierId,
                    ItemID = ((Models)articolo).ID,
                    LastPrice = 0,
                    ListPrice = 0,
                    PricePromo = 0
                };

                var creato = service.AddSuppReference(reference1);
                // A null result, or a result with no inner model, means nothing was created; this
                // is logged as a warning and returns null.
                if (creato?.SupplierReferenceModel == null)
                {
                    Logger.Warning(string.Format("Codice fornitore '{0}' non creato per l'articolo {1} (fornitore {2})",
                        reference, articolo.ItemCode, supplierId));
                    return null;
                }
                // Reads the reference back by its code, not the item code, so the result can still
                // be null.
                return service.GetViewItemReference(supplierId, warehouseId, reference, null, null, null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }
    }
}
