using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Lotto e scadenza di una riga come testo letto su un documento: il lotto senza la sua
    /// etichetta, la scadenza come data (un mese/anno scade l'ultimo giorno del mese).
    /// </summary>
    public static class LottiScadenze
    {
        private static readonly string[] FormatiMese = { "MM/yyyy", "M/yyyy", "MM-yyyy", "M-yyyy", "MM.yyyy", "MM/yy", "M/yy", "MM-yy", "MM.yy", "yyyy-MM" };

        /// <summary>Il lotto letto ("Lotto: A123" da' "A123"), oppure null se manca.</summary>
        public static string Lotto(string testo)
        {
            var lotto = Regex.Replace((testo ?? "").Trim(), @"^((lotto|lot)(\s*[:.\-]\s*|\s+)|l\.\s*)", "", RegexOptions.IgnoreCase).Trim();
            return lotto == "" ? null : lotto;
        }

        /// <summary>La scadenza letta, oppure null se manca o non si legge.</summary>
        public static DateTime? Scadenza(string testo)
        {
            var data = ControlliLetturaIa.Data(testo);
            if (data.HasValue || string.IsNullOrWhiteSpace(testo)) return data;
            if (DateTime.TryParseExact(testo.Trim(), FormatiMese, CultureInfo.InvariantCulture, DateTimeStyles.None, out var mese))
                return new DateTime(mese.Year, mese.Month, DateTime.DaysInMonth(mese.Year, mese.Month));
            return null;
        }
    }
}
