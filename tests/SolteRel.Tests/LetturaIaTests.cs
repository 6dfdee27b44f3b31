/*
 * Tests the line and header checks of ControlliLetturaIa, the lot and expiry parsing of
 * LottiScadenze, and how DocumentLinesModel keeps the AI reading's tag inside Info.
 */
using System;
using System.Collections.Generic;
using Client.Modules._Documents.Wizard;
using Common.Model;
using Common.Service.ServiceModel.LettureIa;
using NerpLabels._Labels;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// The checks on a document read by the AI before it enters the supplier invoice or packing
    /// slip, and the reading's tag on the lines.
    /// </summary>
    public class LetturaIaTests
    {
        [Fact]
        public void ControllaRighe_ConfirmsTheDoubtsTheLineSumBears_AndFlagsALineWhoseSumFails()
        {
            // The first line's sum holds, so its quantity doubt is confirmed and reported by its
            // label. The second line's 4 x 12.50 = 50 differs from 60, so it is flagged with two
            // checks, one of them the lot doubt.
            DocumentoLettoIa documento = new DocumentoLettoIa
            {
                Righe = new List<RigaLettaIa>
                {
                    // 4 x 12.50 less 10% = 45.00
                    new RigaLettaIa { TipoRiga = "merce", Quantita = 4, PrezzoUnitario = 12.5, Sconti = new List<double> { 10 }, Importo = 45, Dubbi = new List<string> { "quantita" } },
                    new RigaLettaIa { TipoRiga = "merce", Quantita = 4, PrezzoUnitario = 12.5, Importo = 60, Dubbi = new List<string> { "lotto" } }
                }
            };

            List<ControlliLetturaIa.EsitoRiga> esiti = ControlliLetturaIa.ControllaRighe(documento);

            Assert.False(esiti[0].DaVerificare);
            Assert.Equal(new[] { Labels.Quantity }, esiti[0].DubbiConfermati);
            Assert.True(esiti[1].DaVerificare);
            Assert.Equal(2, esiti[1].Controlli.Count);
            Assert.Contains(string.Format(Labels.IaUncertain, Labels.Lot), esiti[1].Controlli);
        }

        [Fact]
        public void ControllaTestata_ReportsAMissingNumberAndADateAfterToday()
        {
            DocumentoLettoIa documento = new DocumentoLettoIa { NumeroDocumento = " ", DataDocumento = "2025-03-02" };

            // The reference day is passed in, so a date one day later counts as future without
            // depending on the clock. The blank number is reported too, before the date.
            List<ControlliLetturaIa.Segnalazione> esito = ControlliLetturaIa.ControllaTestata(documento, new DateTime(2025, 3, 1));

            Assert.Equal(new[] { "numero_documento", "data_documento" }, esito.ConvertAll(c => c.Campo));
            Assert.Equal(string.Format(Labels.IaChkDateFuture, new DateTime(2025, 3, 2).ToString("d")), esito[1].Messaggio);
        }

        [Fact]
        public void Scadenza_AMonthAndYearExpiresOnTheMonthsLastDay()
        {
            // A month and year gives the month's last day, leap years included; a full day, month
            // and year keeps its day.
            Assert.Equal(new DateTime(2024, 2, 29), LottiScadenze.Scadenza("02/2024"));
            Assert.Equal(new DateTime(2024, 2, 10), LottiScadenze.Scadenza("10.02.2024"));
            // Lotto returns the text after the "Lotto:" label.
            Assert.Equal("A123", LottiScadenze.Lotto("Lotto: A123"));
        }

        [Fact]
        public void IaVerificata_SwitchesTheReadingTagInInfo_SoTheLineIsNoLongerToCheck()
        {
            DocumentLinesModel riga = new DocumentLinesModel { Info = "[IA da verificare] price far from cost" };
            Assert.True(riga._iaDaVerificare);

            // Setting _iaVerificata rewrites the tag at the head of Info and keeps the reason
            // after it, which _iaMotivo returns.
            riga._iaVerificata = true;

            Assert.Equal("[IA verificata] price far from cost", riga.Info);
            Assert.Equal("price far from cost", riga._iaMotivo);
            Assert.False(riga._iaDaVerificare);
        }
    }
}
