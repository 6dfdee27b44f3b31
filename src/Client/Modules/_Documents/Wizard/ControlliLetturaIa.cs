using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Service.ServiceModel.LettureIa;
using NerpLabels._Labels;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Controlli sul documento letto dall'IA, prima che entri nella scheda: le date lette, la
    /// testata (numero e data) e, riga per riga, la coerenza tra quantita', prezzo, sconti e
    /// importo e i campi sui quali la lettura ha dubbi.
    /// </summary>
    public static class ControlliLetturaIa
    {
        /// <summary>Giorni oltre i quali una data di documento passata e' segnalata.</summary>
        private const int GiorniMassimi = 365;

        private static readonly string[] FormatiData =
        {
            "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy/MM/dd", "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy", "d-M-yyyy",
            "dd.MM.yyyy", "d.M.yyyy", "dd/MM/yy", "d/M/yy", "dd-MM-yy", "dd.MM.yy"
        };

        /// <summary>Campi di riga che il controllo di quantita' x prezzo = importo conferma.</summary>
        private static readonly string[] CampiDelConto = { "quantita", "prezzo_unitario", "importo", "sconti" };

        /// <summary>Esito dei controlli su una riga letta.</summary>
        public sealed class EsitoRiga
        {
            /// <summary>Quello che l'operatore deve verificare.</summary>
            public List<string> Controlli { get; } = new List<string>();

            /// <summary>Campi dubbi per la lettura che il conto della riga conferma.</summary>
            public List<string> DubbiConfermati { get; } = new List<string>();

            public bool DaVerificare => Controlli.Count > 0;

            /// <summary>I controlli da verificare o, se non ce ne sono, i dubbi confermati.</summary>
            public string Motivo()
            {
                if (DaVerificare) return string.Join("; ", Controlli);
                return DubbiConfermati.Count > 0 ? string.Format(Labels.IaDoubtsConfirmed, string.Join(", ", DubbiConfermati)) : "";
            }
        }

        /// <summary>Una segnalazione sulla testata letta: il campo e il messaggio.</summary>
        public sealed class Segnalazione
        {
            public string Campo { get; set; }

            public string Messaggio { get; set; }
        }

        /// <summary>
        /// La data letta (nei formati usati sui documenti: 2024-03-31, 31/03/2024, 31.03.24 ...),
        /// oppure null se manca o non si legge.
        /// </summary>
        public static DateTime? Data(string testo)
        {
            if (string.IsNullOrWhiteSpace(testo)) return null;
            if (DateTime.TryParseExact(testo.Trim(), FormatiData, CultureInfo.InvariantCulture, DateTimeStyles.None, out var data))
                return data.Date;
            return null;
        }

        /// <summary>Il tipo di documento letto, a parole.</summary>
        public static string TipoDocumentoTesto(string tipo)
        {
            switch (tipo)
            {
                case "ddt": return Labels.IaTypePackingSlip;
                case "fattura_immediata": return Labels.IaTypeImmediateInvoice;
                case "fattura_accompagnatoria": return Labels.IaTypeAccompanyingInvoice;
                case "fattura_differita": return Labels.IaTypeDeferredInvoice;
                default: return string.IsNullOrWhiteSpace(tipo) ? Labels.IaTypeUnknown : tipo.Replace('_', ' ');
            }
        }

        /// <summary>Il nome, per l'operatore, di un campo del documento letto ("data_documento").</summary>
        public static string NomeCampo(string campo)
        {
            switch ((campo ?? "").Trim().ToLowerInvariant())
            {
                case "numero_documento": return Labels.DocumentCode;
                case "data_documento": return Labels.Date;
                case "tipo_documento": return Labels.DocumentType;
                case "fornitore":
                case "ragione_sociale": return Labels.Supplier;
                case "partita_iva": return Labels.VatNumber;
                case "quantita": return Labels.Quantity;
                case "prezzo_unitario": return Labels.UnitPrice;
                case "importo": return Labels.Amount;
                case "sconti": return Labels.Discount;
                case "aliquota_iva": return Labels.Vat;
                case "codice_fornitore": return Labels.Reference;
                case "ean": return Labels.Barcode;
                case "descrizione": return Labels.Description;
                case "lotto": return Labels.Lot;
                case "scadenza": return Labels.Expiration;
                default: return (campo ?? "").Replace('_', ' ').Trim();
            }
        }

        /// <summary>
        /// Gli sconti letti nella forma della scheda, applicati uno dopo l'altro: 10 e 5 danno
        /// "10%+5%"; uno sconto negativo e' una maggiorazione ("-2%").
        /// </summary>
        public static string ScontiPerScheda(List<double> sconti)
        {
            return string.Join("+", (sconti ?? new List<double>()).Where(w => w != 0)
                .Select(s => s.ToString("0.####", CultureInfo.InvariantCulture) + "%"));
        }

        /// <summary>
        /// Controlli sulla testata: numero e data presenti, data leggibile, non futura rispetto a
        /// <paramref name="oggi"/> e non piu' vecchia di un anno.
        /// </summary>
        public static List<Segnalazione> ControllaTestata(DocumentoLettoIa d, DateTime oggi)
        {
            var esito = new List<Segnalazione>();
            if (string.IsNullOrWhiteSpace(d.NumeroDocumento))
                esito.Add(new Segnalazione { Campo = "numero_documento", Messaggio = Labels.IaChkNoNumber });

            if (string.IsNullOrWhiteSpace(d.DataDocumento))
                esito.Add(new Segnalazione { Campo = "data_documento", Messaggio = Labels.IaChkNoDate });
            else
            {
                var data = Data(d.DataDocumento);
                if (!data.HasValue)
                    esito.Add(new Segnalazione { Campo = "data_documento", Messaggio = string.Format(Labels.IaChkDateUnreadable, d.DataDocumento) });
                else if (data.Value > oggi.Date)
                    esito.Add(new Segnalazione { Campo = "data_documento", Messaggio = string.Format(Labels.IaChkDateFuture, data.Value.ToString("d")) });
                else if (data.Value < oggi.Date.AddDays(-GiorniMassimi))
                    esito.Add(new Segnalazione { Campo = "data_documento", Messaggio = string.Format(Labels.IaChkDateOld, data.Value.ToString("d")) });
            }
            return esito;
        }

        /// <summary>
        /// Un esito per ogni riga, nello stesso ordine. Su merce e resi con quantita', prezzo e
        /// importo letti, quantita' x prezzo al netto degli sconti deve dare l'importo (al
        /// centesimo, o allo 0,5% sugli importi grandi); se torna, i dubbi della lettura su
        /// questi campi sono confermati, altrimenti restano da verificare come ogni altro dubbio.
        /// Una riga di merce senza quantita' e' da verificare.
        /// </summary>
        public static List<EsitoRiga> ControllaRighe(DocumentoLettoIa d)
        {
            var esiti = new List<EsitoRiga>();
            foreach (var r in d.Righe ?? new List<RigaLettaIa>())
            {
                var esito = new EsitoRiga();
                var conPrezzo = r.TipoRiga == "merce" || r.TipoRiga == "reso";
                bool contoTorna = false;

                if (conPrezzo && r.Quantita == null)
                    esito.Controlli.Add(Labels.IaChkNoQuantity);

                if (conPrezzo && r.Quantita != null && r.PrezzoUnitario != null && r.Importo != null)
                {
                    var netto = Math.Abs(r.Quantita.Value) * Math.Abs(r.PrezzoUnitario.Value);
                    foreach (var s in r.Sconti ?? new List<double>()) netto *= 1 - s / 100.0;
                    var importo = Math.Abs(r.Importo.Value);
                    contoTorna = Math.Abs(netto - importo) <= Math.Max(0.01, importo * 0.005);
                    if (!contoTorna)
                        esito.Controlli.Add(string.Format(Labels.IaChkAmountMismatch, r.Quantita.Value.ToString("0.###"), r.PrezzoUnitario.Value.ToString("0.00##"), netto.ToString("0.00"), importo.ToString("0.00")));
                }

                foreach (var dubbio in (r.Dubbi ?? new List<string>()).Where(w => !string.IsNullOrWhiteSpace(w)).Distinct())
                {
                    if (contoTorna && CampiDelConto.Contains(dubbio.Trim().ToLowerInvariant()))
                        esito.DubbiConfermati.Add(NomeCampo(dubbio));
                    else
                        esito.Controlli.Add(string.Format(Labels.IaUncertain, NomeCampo(dubbio)));
                }
                esiti.Add(esito);
            }
            return esiti;
        }
    }
}
