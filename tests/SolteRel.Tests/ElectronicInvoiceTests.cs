/*
 * Writes a small electronic invoice XML to a temporary file, reads it with
 * ElectronicInvoiceReader.Read and checks the parsed model: the supplier, the header, the lines,
 * the packing slip references and the VAT summary. The file is deleted in finally even when an
 * assert fails.
 */
using System;
using System.IO;
using System.Linq;
using Common.Helper;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// The supplier invoice's XML import reads the electronic invoice file: the seller, the
    /// document data, the lines with their codes, discounts and lots, the packing slips referred
    /// to and the VAT summaries.
    /// </summary>
    public class ElectronicInvoiceTests
    {
        [Fact]
        public void Read_OfAnInvoiceFile_GivesSupplierLinesPackingSlipsAndVat()
        {
            string xml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<p:FatturaElettronica versione=""FPR12"" xmlns:p=""http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2"">
  <FatturaElettronicaHeader>
    <CedentePrestatore>
      <DatiAnagrafici>
        <IdFiscaleIVA><IdPaese>IT</IdPaese><IdCodice>01234567890</IdCodice></IdFiscaleIVA>
        <Anagrafica><Denominazione>Fornitore Srl</Denominazione></Anagrafica>
      </DatiAnagrafici>
      <Sede><Indirizzo>Via Roma</Indirizzo><NumeroCivico>1</NumeroCivico><CAP>00100</CAP><Comune>Roma</Comune><Provincia>RM</Provincia><Nazione>IT</Nazione></Sede>
    </CedentePrestatore>
  </FatturaElettronicaHeader>
  <FatturaElettronicaBody>
    <DatiGenerali>
      <DatiGeneraliDocumento><TipoDocumento>TD01</TipoDocumento><Data>2026-03-15</Data><Numero>A/17</Numero><ImportoTotaleDocumento>134.20</ImportoTotaleDocumento></DatiGeneraliDocumento>
      <DatiDDT><NumeroDDT>88</NumeroDDT><DataDDT>2026-03-10</DataDDT><RiferimentoNumeroLinea>1</RiferimentoNumeroLinea></DatiDDT>
    </DatiGenerali>
    <DatiBeniServizi>
      <DettaglioLinee>
        <NumeroLinea>1</NumeroLinea>
        <CodiceArticolo><CodiceTipo>EAN</CodiceTipo><CodiceValore>8001234567890</CodiceValore></CodiceArticolo>
        <Descrizione>Pasta 500g</Descrizione><Quantita>10.00</Quantita><PrezzoUnitario>12.00</PrezzoUnitario>
        <ScontoMaggiorazione><Tipo>SC</Tipo><Percentuale>10.00</Percentuale></ScontoMaggiorazione>
        <PrezzoTotale>108.00</PrezzoTotale><AliquotaIVA>22.00</AliquotaIVA>
        <AltriDatiGestionali><TipoDato>LOTTO</TipoDato><RiferimentoTesto>L1</RiferimentoTesto></AltriDatiGestionali>
        <AltriDatiGestionali><TipoDato>LOTTO</TipoDato><RiferimentoTesto>L2</RiferimentoTesto></AltriDatiGestionali>
      </DettaglioLinee>
      <DettaglioLinee>
        <NumeroLinea>2</NumeroLinea><TipoCessionePrestazione>AC</TipoCessionePrestazione>
        <Descrizione>Trasporto</Descrizione><PrezzoUnitario>2.00</PrezzoUnitario><PrezzoTotale>2.00</PrezzoTotale><AliquotaIVA>22.00</AliquotaIVA>
      </DettaglioLinee>
      <DatiRiepilogo><AliquotaIVA>22.00</AliquotaIVA><ImponibileImporto>110.00</ImponibileImporto><Imposta>24.20</Imposta></DatiRiepilogo>
    </DatiBeniServizi>
    <DatiPagamento><DettaglioPagamento><IBAN>IT60X0542811101000000123456</IBAN></DettaglioPagamento></DatiPagamento>
  </FatturaElettronicaBody>
</p:FatturaElettronica>";
            // A GUID name keeps runs from clashing in the shared temp folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, xml);
            try
            {
                // Read takes a path rather than the XML text, hence the file.
                ElectronicInvoiceFile file = ElectronicInvoiceReader.Read(path);

                Assert.Equal("Fornitore Srl", file.Supplier.Name);
                Assert.Equal("01234567890", file.Supplier.VatNumber);
                // The address joins Indirizzo and NumeroCivico with a space.
                Assert.Equal("Via Roma 1", file.Supplier.Address);

                // Assert.Single also fails if the body yields more than one invoice.
                ElectronicInvoice invoice = Assert.Single(file.Invoices);
                Assert.Equal("TD01", invoice.DocumentType);
                Assert.Equal("A/17", invoice.Number);
                Assert.Equal(new DateTime(2026, 3, 15), invoice.Date);
                // 134.20 is ImportoTotaleDocumento, which equals the summary's 110 taxable plus
                // 24.20 tax.
                Assert.Equal(134.20, invoice.Total);
                Assert.Equal("IT60X0542811101000000123456", invoice.Iban);

                ElectronicInvoiceLine goods = invoice.Lines[0];
                // The line has one CodiceArticolo, so Codes holds a single entry carrying the EAN
                // value.
                Assert.Equal("8001234567890", goods.Codes.Single().Value);
                Assert.Equal(10, goods.Quantity);
                Assert.Equal(10, goods.Discounts.Single().Percent);
                // With the two LOTTO entries L1 and L2, Lot is the first one and MixedLots is
                // true.
                Assert.Equal("L1", goods.Lot);
                Assert.True(goods.MixedLots);
                Assert.Equal("AC", invoice.Lines[1].ServiceType);
                // The AC line has no Quantita element, so Quantity stays null rather than zero.
                Assert.Null(invoice.Lines[1].Quantity);

                ElectronicInvoiceDdt ddt = Assert.Single(invoice.Ddts);
                Assert.Equal("88", ddt.Number);
                // LineNumbers lists the RiferimentoNumeroLinea values of the DatiDDT block.
                Assert.Equal(new[] { 1 }, ddt.LineNumbers);
                // Taxable is the ImponibileImporto of the one DatiRiepilogo.
                Assert.Equal(110, invoice.VatSummaries.Single().Taxable);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
