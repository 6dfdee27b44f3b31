using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Helper;
using Common.Service.ServiceModel.LettureIa;
using CynerenLabels._Labels;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Client.Modules._AssistenteIa
{
    /// <summary>
    /// Writes the files of the AI assistant: an Excel workbook with the analyses' tables and the
    /// charts' data, or a PDF report of the answer with its charts and tables.
    /// </summary>
    public static class FileAssistenteIa
    {
        private const double Margine = 40;
        private const double LarghezzaPagina = 595;
        private const double AltezzaPagina = 842;

        /// <summary>
        /// The file name made of <paramref name="nome"/>, with the characters a file name may not
        /// hold turned into '_', and the extension <paramref name="estensione"/>.
        /// </summary>
        public static string NomeFile(string nome, string estensione)
        {
            char[] vietati = Path.GetInvalidFileNameChars();
            string pulito = new string((nome ?? "").Select(c => vietati.Contains(c) ? '_' : c).ToArray()).Trim();
            return pulito + "." + estensione;
        }

        /// <summary>
        /// The bytes of the file <paramref name="f"/>: for "pdf" the report
        /// <paramref name="report"/> followed by the tables; for any other format a workbook with
        /// one sheet per table and one per chart.
        /// </summary>
        public static byte[] Contenuto(FileIa f, TabellaIa[] dati, GraficoIa[] grafici, ReportIa report)
        {
            return f.Formato == "pdf" ? pdf(report, dati ?? new TabellaIa[0]) : excel(dati ?? new TabellaIa[0], grafici ?? new GraficoIa[0], f.Testo);
        }

        #region Excel

        private static byte[] excel(TabellaIa[] dati, GraficoIa[] grafici, string testo)
        {
            using (XSSFWorkbook libro = new XSSFWorkbook())
            {
                foreach (TabellaIa t in dati)
                {
                    foglio(libro, t.Titolo, t.Colonne ?? new string[0], (t.Righe ?? new string[0][]).Select(r => (r ?? new string[0]).Cast<object>().ToArray()));
                }
                foreach (GraficoIa g in grafici)
                {
                    // One row per label, one column per series.
                    SerieGraficoIa[] serie = g.Serie ?? new SerieGraficoIa[0];
                    string[] etichette = g.Etichette ?? new string[0];
                    string[] colonne = new[] { "" }.Concat(serie.Select(s => s.Nome)).ToArray();
                    IEnumerable<object[]> righe = etichette.Select((e, i) => new object[] { e }
                        .Concat(serie.Select(s => s.Valori != null && i < s.Valori.Length ? (object)s.Valori[i] : null)).ToArray());
                    foglio(libro, g.Titolo, colonne, righe);
                }
                // A workbook needs a sheet: a file with nothing to tabulate holds its text.
                if (libro.NumberOfSheets == 0)
                {
                    foglio(libro, Labels.IaAssistant, new string[0], new[] { new object[] { testo ?? "" } });
                }
                using (MemoryStream m = new MemoryStream())
                {
                    libro.Write(m, true);
                    return m.ToArray();
                }
            }
        }

        /// <summary>
        /// A sheet of the table, named after titolo (the assistant's name for no title).
        /// </summary>
        private static void foglio(XSSFWorkbook libro, string titolo, string[] colonne, IEnumerable<object[]> righe)
        {
            ISheet sheet = libro.CreateSheet(ExportToExcelHelper.SheetName(libro, string.IsNullOrWhiteSpace(titolo) ? Labels.IaAssistant : titolo));
            ExportToExcelHelper.WriteTable(sheet, 0, colonne, righe);
        }

        #endregion Excel

        #region Pdf

        private static byte[] pdf(ReportIa report, TabellaIa[] dati)
        {
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            report = report ?? new ReportIa();
            using (PdfDocument documento = new PdfDocument())
            {
                Scrittore s = new Scrittore(documento);
                s.Testo(report.Titolo, new XFont("Arial", 16, XFontStyleEx.Bold));
                s.Spazio(8);
                if (!string.IsNullOrWhiteSpace(report.Domanda))
                {
                    s.Testo(Labels.IaPdfQuestion, new XFont("Arial", 11, XFontStyleEx.Bold));
                    s.Testo(report.Domanda, new XFont("Arial", 10, XFontStyleEx.Regular));
                    s.Spazio(8);
                }
                s.Testo(Labels.IaPdfAnswer, new XFont("Arial", 11, XFontStyleEx.Bold));
                s.Testo(report.Risposta, new XFont("Arial", 10, XFontStyleEx.Regular));
                s.Spazio(8);
                foreach (ImmagineIa immagine in report.Grafici ?? new List<ImmagineIa>())
                {
                    s.Immagine(immagine);
                }
                foreach (TabellaIa t in dati)
                {
                    s.Spazio(8);
                    s.Tabella(t);
                }
                if (!string.IsNullOrWhiteSpace(report.Note))
                {
                    s.Spazio(8);
                    s.Testo(report.Note, new XFont("Arial", 8, XFontStyleEx.Italic));
                }
                s.Chiudi();
                using (MemoryStream m = new MemoryStream())
                {
                    documento.Save(m, false);
                    return m.ToArray();
                }
            }
        }

        /// <summary>
        /// Writes down the pages of an A4 document from top to bottom, starting a new page when
        /// the next piece does not fit.
        /// </summary>
        private class Scrittore
        {
            private readonly PdfDocument _documento;
            private XGraphics _grafica;
            private double _y;

            public Scrittore(PdfDocument documento)
            {
                _documento = documento;
                nuovaPagina();
            }

            public void Spazio(double altezza)
            {
                _y += altezza;
            }

            /// <summary>
            /// Writes the text, each line broken at the words that overflow the page's width.
            /// </summary>
            public void Testo(string testo, XFont font)
            {
                double larghezza = LarghezzaPagina - 2 * Margine;
                double altezzaRiga = font.GetHeight() * 1.2;
                foreach (string paragrafo in (testo ?? "").Replace("\r", "").Split('\n'))
                {
                    foreach (string riga in righe(paragrafo, font, larghezza))
                    {
                        spazioPer(altezzaRiga);
                        _grafica.DrawString(riga, font, XBrushes.Black, new XPoint(Margine, _y + font.GetHeight()));
                        _y += altezzaRiga;
                    }
                }
            }

            /// <summary>
            /// Draws the picture the width of the page (never enlarged), its proportions kept.
            /// </summary>
            public void Immagine(ImmagineIa immagine)
            {
                if (immagine?.Jpeg == null) return;
                using (MemoryStream m = new MemoryStream(immagine.Jpeg))
                using (XImage x = XImage.FromStream(m))
                {
                    double larghezza = Math.Min(LarghezzaPagina - 2 * Margine, x.PointWidth);
                    double altezza = x.PointHeight * larghezza / x.PointWidth;
                    spazioPer(altezza);
                    _grafica.DrawImage(x, Margine, _y, larghezza, altezza);
                    _y += altezza + 8;
                }
            }

            /// <summary>
            /// Writes the table's title and its rows, the columns evenly wide, each cell cut to
            /// its column.
            /// </summary>
            public void Tabella(TabellaIa t)
            {
                Testo(t.Titolo, new XFont("Arial", 11, XFontStyleEx.Bold));
                string[] colonne = t.Colonne ?? new string[0];
                string[][] dati = t.Righe ?? new string[0][];
                int n = Math.Max(colonne.Length, dati.Select(r => r?.Length ?? 0).DefaultIfEmpty(0).Max());
                if (n == 0) return;
                double larghezza = (LarghezzaPagina - 2 * Margine) / n;
                XFont grassetto = new XFont("Arial", 8, XFontStyleEx.Bold);
                XFont normale = new XFont("Arial", 8, XFontStyleEx.Regular);
                riga(colonne, grassetto, larghezza);
                foreach (string[] r in dati)
                    riga(r ?? new string[0], normale, larghezza);
            }

            public void Chiudi()
            {
                _grafica.Dispose();
            }

            private void riga(string[] celle, XFont font, double larghezza)
            {
                double altezzaRiga = font.GetHeight() * 1.3;
                spazioPer(altezzaRiga);
                for (int c = 0; c < celle.Length; c++)
                {
                    string testo = celle[c] ?? "";
                    while (testo.Length > 0 && _grafica.MeasureString(testo, font).Width > larghezza - 4)
                        testo = testo.Substring(0, testo.Length - 1);
                    _grafica.DrawString(testo, font, XBrushes.Black, new XPoint(Margine + c * larghezza, _y + font.GetHeight()));
                }
                _y += altezzaRiga;
            }

            private IEnumerable<string> righe(string paragrafo, XFont font, double larghezza)
            {
                string corrente = "";
                foreach (string parola in paragrafo.Split(' '))
                {
                    string prova = corrente.Length == 0 ? parola : corrente + " " + parola;
                    if (corrente.Length > 0 && _grafica.MeasureString(prova, font).Width > larghezza)
                    {
                        yield return corrente;
                        corrente = parola;
                    }
                    else
                    {
                        corrente = prova;
                    }
                }
                yield return corrente;
            }

            private void spazioPer(double altezza)
            {
                if (_y + altezza > AltezzaPagina - Margine && _y > Margine)
                {
                    _grafica.Dispose();
                    nuovaPagina();
                }
            }

            private void nuovaPagina()
            {
                PdfPage pagina = _documento.AddPage();
                pagina.Width = XUnit.FromPoint(LarghezzaPagina);
                pagina.Height = XUnit.FromPoint(AltezzaPagina);
                _grafica = XGraphics.FromPdfPage(pagina);
                _y = Margine;
            }
        }

        #endregion Pdf
    }
}
