/*
 * Shows a small alert window owned by a home window and keeps it anchored to the bottom-right
 * corner of that window's content, listing the most severe alerts first. Each call to Mostra
 * merges the incoming alerts into those already shown, replacing entries whose type is in the new
 * batch, then rebuilds the rows and repositions the window. Its three buttons close the window
 * first and then hand control back through the callbacks passed to the constructor. The static
 * TestiAvvisi class turns an AvvisoModel into the localized title, detail, level label and style
 * keys that the window and other alert views display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using NerpLabels;
using VisualApplicationFramework;
using Common.Service.ServiceModel.Avvisi;

namespace Client.Modules._Avvisi
{
    /// <summary>
    /// Owned window whose list of shown alerts persists across Mostra calls until one of its
    /// buttons closes it.
    /// </summary>
    public class RiquadroAvvisi : Window
    {
        /// <summary>
        /// Only this many alerts get a level line and a title line; any others are summarised in a
        /// single "more" line.
        /// </summary>
        private const int MaxRighe = 4;
        /// <summary>
        /// Gap, in device-independent units, between this window's edges and the bottom-right
        /// corner of the owner's content.
        /// </summary>
        private const double Distanza = 6;

        private readonly Border _bordo;
        private readonly StackPanel _righe;
        /// <summary>
        /// Alerts currently displayed, kept across Mostra calls; the mark-read button reads their
        /// types from here.
        /// </summary>
        private List<AvvisoModel> _mostrati = new List<AvvisoModel>();

        public RiquadroAvvisi(Window home, Action apriAvvisi, Action<TipoAvviso[]> segnaLetti)
        {
            Style = CiD.GetStyle(("WindowsAvvisi"));
            Owner = home;
            // The window starts far off-screen and only moves into place when posiziona runs after
            // layout in Mostra.
            Left = -10000;
            Top = -10000;
            // Red is only the starting style; Mostra switches it to red or blue from the most
            // severe alert.
            _bordo = CiD.AddBorder(null, BorderDictionary.RiquadroAvvisiRosso);
            Content = _bordo;

            StackPanel contenuto = CiD.AddStackPanel(_bordo, StackPanelDictionary.Spacing10, false);
            CiD.AddTextBlock(contenuto, NerpLabels._Labels.Labels.AlertsBannerTitle, TextBlockDictionary.AlertsBannerTitle);
            _righe = CiD.AddStackPanel(contenuto, StackPanelDictionary.Spacing10, false);

            WrapPanel azioni = CiD.AddWrapPanel(contenuto, WrapPanelDictionary.Spacing6);
            Button vediTutti = CiD.AddButton(azioni, NerpLabels._Labels.Labels.AlertsOpenAlerts, NerpLabels._Labels.Labels.Alerts_Img, ButtonDictionary.AlertButton, ImageDictionary.AlertIcon, LabelDictionary.LabelAlertButton);
            // Each handler closes the window before invoking its callback; a null callback just
            // closes.
            vediTutti.Click += (s, e) => { Close(); apriAvvisi?.Invoke(); };
            Button segna = CiD.AddButton(azioni, NerpLabels._Labels.Labels.AlertsMarkShownRead, NerpLabels._Labels.Labels.Confirm_Img, ButtonDictionary.AlertButton, ImageDictionary.AlertIcon, LabelDictionary.LabelAlertButton);
            // Types are collected before Close and deduplicated, so two alerts of the same type
            // produce one entry; with nothing shown, the array is empty.
            segna.Click += (s, e) =>
            {
                // Segna letti tutti i tipi di avviso raccolti nel riquadro.
                TipoAvviso[] tipi = _mostrati.Select(x => x.Tipo).Distinct().ToArray();
                Close();
                segnaLetti?.Invoke(tipi);
            };
            Button chiudi = CiD.AddButton(azioni, NerpLabels._Labels.Labels.Close, NerpLabels._Labels.Labels.Close_Img, ButtonDictionary.AlertButton, ImageDictionary.AlertIcon, LabelDictionary.LabelAlertButton);
            chiudi.Click += (s, e) => { Close(); };
        }

        /// <summary>
        /// An empty list returns early and leaves the window, its rows and _mostrati untouched, so
        /// an empty batch never opens or clears it.
        /// </summary>
        public void Mostra(IList<AvvisoModel> avvisi)
        {
            // This first sort only serves the empty check and the merge below; the merged list is
            // sorted again before display.
            List<AvvisoModel> ordinati = avvisi
                .OrderByDescending(o => o.Livello)
                .ThenBy(o => (int)o.Tipo)
                .ToList();
            if (ordinati.Count == 0)
            {
                return;
            }

            // Gli avvisi in arrivo sostituiscono quelli già mostrati dello stesso
            // tipo; quelli degli altri tipi restano.
            _mostrati = _mostrati
                .Where(w => !ordinati.Any(a => a.Tipo == w.Tipo))
                .Concat(ordinati)
                .ToList();
            // Merge example: shown {LottiScaduti, ScadenzaFatture} plus incoming {LottiScaduti}
            // gives the old ScadenzaFatture and the new LottiScaduti, re-sorted by descending
            // level and then by type value.
            ordinati = _mostrati
                .OrderByDescending(o => o.Livello)
                .ThenBy(o => (int)o.Tipo)
                .ToList();

            // After the sort the first entry has the largest Livello value; the border is red only
            // when that entry is Critico, otherwise blue, and the enum name is used as the style
            // key.
            _bordo.Style = CiD.GetStyle((ordinati[0].Livello == LivelloAvviso.Critico ? BorderDictionary.RiquadroAvvisiRosso : BorderDictionary.RiquadroAvvisiBlu).ToString());
            _righe.Children.Clear();
            // Each alert adds two text blocks, a level label and a title, so at most eight blocks
            // come before the optional summary line.
            foreach (AvvisoModel a in ordinati.Take(MaxRighe))
            {
                CiD.AddTextBlock(_righe, TestiAvvisi.Livello(a.Livello), TestiAvvisi.StileLivello(a.Livello));
                CiD.AddTextBlock(_righe, TestiAvvisi.Titolo(a), TextBlockDictionary.AlertsBannerLine);
            }
            if (ordinati.Count > MaxRighe)
            {
                // Example: six merged alerts show four, and the summary line receives 6 − 4 = 2.
                CiD.AddTextBlock(_righe, string.Format(NerpLabels._Labels.Labels.AlertsBannerMore, ordinati.Count - MaxRighe), TextBlockDictionary.SmallSubtitle700);
            }

            // Show is skipped when already visible so repeated calls only refresh content.
            if (!IsVisible)
            {
                Show();
            }
            // UpdateLayout measures the new rows so ActualWidth and ActualHeight are current
            // before posiziona subtracts them.
            UpdateLayout();
            posiziona();
        }

        /// <summary>
        /// Aligns this window's bottom-right corner with the owner's content corner. PointToScreen
        /// gives device pixels, and TransformFromDevice converts them to the device-independent
        /// units that Left and Top use.
        /// </summary>
        private void posiziona()
        {
            // Falls back to the owner window itself when its content is not a FrameworkElement.
            FrameworkElement contenuto = Owner?.Content as FrameworkElement ?? Owner;
            // A hidden or missing target is skipped, leaving the window where it is; PointToScreen
            // needs a visual attached to a presentation source.
            if (contenuto == null || !contenuto.IsVisible)
            {
                return;
            }
            Point angolo = contenuto.PointToScreen(new Point(contenuto.ActualWidth, contenuto.ActualHeight));
            PresentationSource origine = PresentationSource.FromVisual(contenuto);
            if (origine?.CompositionTarget != null)
            {
                angolo = origine.CompositionTarget.TransformFromDevice.Transform(angolo);
            }
            // Example: a corner at (1280, 800) with a 300×200 window gives Left 1280 − 300 − 6 =
            // 974 and Top 800 − 200 − 6 = 594.
            Left = angolo.X - ActualWidth - Distanza;
            Top = angolo.Y - ActualHeight - Distanza;
        }
    }

    /// <summary>
    ///     Titolo e dettaglio degli avvisi.
    /// </summary>
    public static class TestiAvvisi
    {
        /// <summary>
        /// Formats the count with group separators and the amount with two decimals plus a euro
        /// sign, both in the current culture, then picks a label by type. Same-day variants share
        /// their base type's label, backlog types pass the raw day count, and an unlisted type
        /// returns its enum name.
        /// </summary>
        public static string Titolo(AvvisoModel a)
        {
            CultureInfo io = CultureInfo.CurrentCulture;
            string n = a.Numero.ToString("#,##0", io);
            string p = a.Importo.ToString("#,##0.00", io) + " €";
            switch (a.Tipo)
            {
                case TipoAvviso.ScadenzaLotti:
                case TipoAvviso.ScadenzaLottiStessoGiorno:
                    return string.Format(NerpLabels._Labels.Labels.AlertLotsExpiring, n, entro(a.Giorni));
                case TipoAvviso.LottiScaduti:
                    return string.Format(NerpLabels._Labels.Labels.AlertLotsExpired, n, ultimi(a.Giorni));
                case TipoAvviso.LottiInArretrato:
                    return string.Format(NerpLabels._Labels.Labels.AlertLotsBacklog, n, a.Giorni);
                case TipoAvviso.ScadenzaFatture:
                case TipoAvviso.ScadenzaFattureStessoGiorno:
                    return string.Format(NerpLabels._Labels.Labels.AlertPaymentsDue, n, entro(a.Giorni), p);
                case TipoAvviso.FattureScadute:
                    return string.Format(NerpLabels._Labels.Labels.AlertPaymentsOverdue, n, ultimi(a.Giorni), p);
                case TipoAvviso.FattureInArretrato:
                    return string.Format(NerpLabels._Labels.Labels.AlertPaymentsBacklog, n, a.Giorni, p);
                case TipoAvviso.AreeNonChiuse:
                    return string.Format(NerpLabels._Labels.Labels.AlertReceiptsOverdue, n, ultimi(a.Giorni), p);
                case TipoAvviso.AreeNonChiuseInArretrato:
                    return string.Format(NerpLabels._Labels.Labels.AlertReceiptsBacklog, n, a.Giorni, p);
                case TipoAvviso.PromozioneSottoscorta:
                    return string.Format(NerpLabels._Labels.Labels.AlertPromoStockCritical, n);
                case TipoAvviso.PromozioneFinisceMerce:
                    return string.Format(NerpLabels._Labels.Labels.AlertPromoStock, n);
                case TipoAvviso.PromozioneDaConfermare:
                    return string.Format(NerpLabels._Labels.Labels.AlertPromoToConfirm, n);
                case TipoAvviso.PromozioneFinisce:
                    return string.Format(NerpLabels._Labels.Labels.AlertPromoEnding, n);
                case TipoAvviso.CreditoAiQuasiFinito:
                    return string.Format(NerpLabels._Labels.Labels.AlertAiCredit, n, "", p);
                default:
                    return a.Tipo.ToString();
            }
        }

        /// <summary>
        /// Most types return null when Esempio is blank or whitespace, so callers can omit the
        /// detail line. LottiInArretrato depends on Data instead, and CreditoAiQuasiFinito always
        /// returns its fixed label. A null Data formats as an empty string.
        /// </summary>
        public static string Dettaglio(AvvisoModel a)
        {
            string data = a.Data?.ToString("ddd dd/MM", CultureInfo.CurrentCulture) ?? "";
            string esempio = string.IsNullOrWhiteSpace(a.Esempio) ? null : a.Esempio.Trim();
            switch (a.Tipo)
            {
                case TipoAvviso.ScadenzaLotti:
                case TipoAvviso.ScadenzaLottiStessoGiorno:
                    return esempio == null ? null : string.Format(NerpLabels._Labels.Labels.AlertDetailFirstExpires, esempio, data);
                case TipoAvviso.LottiScaduti:
                    return esempio == null ? null : string.Format(NerpLabels._Labels.Labels.AlertDetailLastExpired, esempio, data);
                case TipoAvviso.LottiInArretrato:
                    return a.Data == null ? null : string.Format(NerpLabels._Labels.Labels.AlertDetailBacklogLast, data);
                case TipoAvviso.ScadenzaFatture:
                case TipoAvviso.ScadenzaFattureStessoGiorno:
                    return esempio == null ? null : string.Format(NerpLabels._Labels.Labels.AlertDetailFirstDue, esempio, data);
                case TipoAvviso.FattureScadute:
                case TipoAvviso.FattureInArretrato:
                case TipoAvviso.AreeNonChiuse:
                case TipoAvviso.AreeNonChiuseInArretrato:
                    return esempio == null ? null : string.Format(NerpLabels._Labels.Labels.AlertDetailLastOverdue, esempio, data);
                case TipoAvviso.PromozioneSottoscorta:
                case TipoAvviso.PromozioneFinisceMerce:
                    return esempio == null ? null : string.Format(NerpLabels._Labels.Labels.AlertDetailRunsOut, esempio, data);
                case TipoAvviso.PromozioneDaConfermare:
                    return esempio == null ? null : string.Format(NerpLabels._Labels.Labels.AlertDetailPromoStarts, esempio, data);
                case TipoAvviso.PromozioneFinisce:
                    return esempio == null ? null : string.Format(NerpLabels._Labels.Labels.AlertDetailPromoEnds, esempio, data);
                case TipoAvviso.CreditoAiQuasiFinito:
                    return NerpLabels._Labels.Labels.AlertDetailAiCredit;
                default:
                    return null;
            }
        }

        /// <summary>
        ///     Quando ricompare un avviso rimandato: "domani" se va oltre oggi,
        ///     l'ora in tutti gli altri casi.
        /// </summary>
        public static string Rimandato(DateTime fino) =>
            fino.Date > DateTime.Today
                ? NerpLabels._Labels.Labels.AlertsSnoozedTomorrow
                : string.Format(NerpLabels._Labels.Labels.AlertsSnoozedUntil, fino.ToString("HH:mm", CultureInfo.CurrentCulture));

        /// <summary>
        /// Any level other than Critico or Avviso falls into the info label; the result is
        /// uppercased with the current culture.
        /// </summary>
        public static string Livello(LivelloAvviso l) => (l == LivelloAvviso.Critico
            ? NerpLabels._Labels.Labels.AlertLevelCritical
            : l == LivelloAvviso.Avviso
                ? NerpLabels._Labels.Labels.AlertLevelImportant
                : NerpLabels._Labels.Labels.AlertLevelInfo).ToUpper(CultureInfo.CurrentCulture);

        /// <summary>
        /// Uses the same three-way split as Livello, so the level text and its style always agree.
        /// </summary>
        public static TextBlockDictionary StileLivello(LivelloAvviso l) => l == LivelloAvviso.Critico
            ? TextBlockDictionary.AlertsLevelCritico
            : l == LivelloAvviso.Avviso
                ? TextBlockDictionary.AlertsLevelAvviso
                : TextBlockDictionary.AlertsLevelInfo;

        /// <summary>
        ///     Da parte: rimandato o già letto.
        /// </summary>
        public static bool DaParte(AvvisoModel a) => a.RimandatoFino.HasValue || a.Letto;

        /// <summary>Bordo della scheda nella pagina Avvisi: colorato per livello finché non è da parte.</summary>
        public static BorderDictionary StileScheda(AvvisoModel a) => DaParte(a)
            ? BorderDictionary.AlertCardDone
            : a.Livello == LivelloAvviso.Critico
                ? BorderDictionary.AlertCardCritico
                : a.Livello == LivelloAvviso.Avviso
                    ? BorderDictionary.AlertCardAvviso
                    : BorderDictionary.AlertCardInfo;

        /// <summary>
        /// Badge style uses the same three-way split by level as StileLivello.
        /// </summary>
        public static BorderDictionary StileBadge(LivelloAvviso l) => l == LivelloAvviso.Critico
            ? BorderDictionary.AlertBadgeCritico
            : l == LivelloAvviso.Avviso
                ? BorderDictionary.AlertBadgeAvviso
                : BorderDictionary.AlertBadgeInfo;

        /// <summary>
        /// Zero or negative days means today and one day means tomorrow; for example 5 fills the
        /// within-days label with 5.
        /// </summary>
        private static string entro(int giorni) => giorni <= 0
            ? NerpLabels._Labels.Labels.AlertsToday
            : giorni == 1
                ? NerpLabels._Labels.Labels.AlertsByTomorrow
                : string.Format(NerpLabels._Labels.Labels.AlertsWithinDays, giorni);

        /// <summary>
        /// One day or less, including zero, reads as yesterday; for example 3 fills the
        /// in-last-days label with 3.
        /// </summary>
        private static string ultimi(int giorni) => giorni <= 1
            ? NerpLabels._Labels.Labels.AlertsYesterday
            : string.Format(NerpLabels._Labels.Labels.AlertsInLastDays, giorni);
    }
}
