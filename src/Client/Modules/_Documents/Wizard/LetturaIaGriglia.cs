using Common.Model;
using NerpLabels._Labels;
using _Labels = NerpLabels._Labels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Logica di presentazione comune allo step di spacchettamento e alla griglia di
    /// confronto: le colonne di verifica del risultato automatico e la conferma guidata.
    /// </summary>
    internal static class LetturaIaGriglia
    {
        private const int MaxRigheElencate = 15;
        /// <summary>
        /// One brush instance is shared by every highlighted row.
        /// </summary>
        private static readonly SolidColorBrush Giallo = new SolidColorBrush(Color.FromRgb(0xFF, 0xF1, 0xA8));

        /// <summary>
        /// Aggiunge a una griglia le due colonne di verifica (motivo e conferma) e reagisce
        /// alla conferma ricolorando la riga interessata.
        /// </summary>
        public static void CreaColonne(DataGridCustom griglia,
                                       out DataGridTextColumnCustom motivo,
                                       out DataGridCheckBoxColumnCustom verificata)
        {
            motivo = new DataGridTextColumnCustom("_iaMotivo", _Labels.Labels.IaColumnCheck, new DataGridLength(2.5, DataGridLengthUnitType.Star));
            griglia.Columns.Add(motivo);

            verificata = new DataGridCheckBoxColumnCustom("_iaVerificata", _Labels.Labels.IaColumnVerified, new DataGridLength(0.8, DataGridLengthUnitType.Star), isAutoResize: false, isReadOnly: false, griglia: griglia);
            griglia.Columns.Add(verificata);

            // The handlers find the row through the check box's DataContext; if no row container
            // is generated for that line, ricolora does nothing.
            verificata.OnChecked += (s, e) => ricolora(griglia, s);
            verificata.OnUnchecked += (s, e) => ricolora(griglia, s);

            // Both columns start hidden and only AggiornaVisibilita shows them, once at least one
            // shown line has _iaLetta set.
            motivo.Visibility = Visibility.Collapsed;
            verificata.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Mostra o nasconde le colonne di verifica secondo le righe visualizzate e lo stato
        /// di conferma del documento.
        /// </summary>
        public static void AggiornaVisibilita(IEnumerable<DocumentLinesModel> righe,
                                              DataGridColumn motivo,
                                              DataGridColumn verificata,
                                              bool confermato)
        {
            // A null sequence counts as empty, so the columns stay hidden.
            bool visibili = (righe ?? Enumerable.Empty<DocumentLinesModel>()).Any(a => a._iaLetta);
            motivo.Visibility = visibili ? Visibility.Visible : Visibility.Collapsed;
            verificata.Visibility = visibili ? Visibility.Visible : Visibility.Collapsed;
            // Documento già confermato: la conferma delle righe non è più modificabile.
            verificata.IsReadOnly = confermato;
        }

        /// <summary>
        /// Evidenzia in giallo le righe che l'intelligenza artificiale ha lasciato da verificare.
        /// </summary>
        public static void ColoraRiga(DataGridRow row)
        {
            if (row.Item is DocumentLinesModel a && a._iaDaVerificare)
            {
                row.Background = Giallo;
            }
            else
            {
                // Clearing the local value lets the background fall back to the grid's style
                // instead of forcing a fixed colour.
                row.ClearValue(Control.BackgroundProperty);
            }
        }

        private static void ricolora(DataGrid griglia, object sender)
        {
            if (sender is FrameworkElement el
                && el.DataContext is DocumentLinesModel a
                && griglia.ItemContainerGenerator.ContainerFromItem(a) is DataGridRow row)
            {
                ColoraRiga(row);
            }
        }

        /// <summary>
        /// Chiede la conferma all'utente prima di proseguire. Restituisce false se ci sono
        /// righe non verificate e l'utente rinuncia a confermare.
        /// </summary>
        public static bool ConfermaRighe(Window owner, IEnumerable<DocumentLinesModel> righe)
        {
            // The list is built once so the count and the listed lines come from the same filtered
            // set.
            var daVerificare = (righe ?? Enumerable.Empty<DocumentLinesModel>())
                .Where(w => w._iaDaVerificare)
                .ToList();
            // With no line to check there is no prompt and the caller may always continue.
            if (daVerificare.Count == 0)
            {
                return true;
            }

            var elenco = string.Join(System.Environment.NewLine,
                daVerificare.Take(MaxRigheElencate)
                    .Select(s => (s.ItemReference ?? s.ItemCode) + " " + s.Description + ": " + s._iaMotivo));
            // Only the first lines are listed. For example, with 20 lines to check, 15 are listed
            // and one more line reports the other 5.
            if (daVerificare.Count > MaxRigheElencate)
            {
                elenco += System.Environment.NewLine + string.Format(_Labels.Labels.AssociateItemsMore, daVerificare.Count - MaxRigheElencate);
            }

            var po = new PopUp(TypePopUp.yesNo, string.Format(_Labels.Labels.IaLinesToVerify, daVerificare.Count, System.Environment.NewLine, elenco), owner);
            po.ShowEx();
            // DialogResult is nullable; closing the popup without answering yes counts as a
            // refusal.
            return po.DialogResult == true;
        }
    }
}
