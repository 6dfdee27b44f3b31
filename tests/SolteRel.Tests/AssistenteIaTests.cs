/*
 * Checks FileAssistenteIa. Contenuto builds an xlsx workbook from analysis tables and charts,
 * which is read back here with NPOI. NomeFile turns a title into a file name.
 */
using System.IO;
using Client.Modules._AssistenteIa;
using Common.Service.ServiceModel.LettureIa;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// The assistant's Excel file: one sheet per analysis table and one per chart (a row per
    /// label, a column per series).
    /// </summary>
    public class AssistenteIaTests
    {
        [Fact]
        public void Contenuto_OfAnExcelFile_HoldsTheTablesAndTheChartsData()
        {
            TabellaIa tabella = new TabellaIa { Titolo = "Sales", Colonne = new[] { "Item", "Qty" }, Righe = new[] { new[] { "A1", "3" } } };
            GraficoIa grafico = new GraficoIa
            {
                Titolo = "By month",
                Etichette = new[] { "Jan", "Feb" },
                Serie = new[] { new SerieGraficoIa { Nome = "2026", Valori = new[] { 10.0, 12.5 } } },
            };

            // The result is opened below as an xlsx workbook, matching the Formato given in the
            // FileIa; the last argument is passed as null.
            byte[] file = FileAssistenteIa.Contenuto(new FileIa { Nome = "x.xlsx", Formato = "xlsx" }, new[] { tabella }, new[] { grafico }, null);

            using (XSSFWorkbook libro = new XSSFWorkbook(new MemoryStream(file)))
            {
                // A table's sheet is named after its title, with the column headers on row 0 and
                // one row per Righe entry after them, so row 1, cell 0 holds the first row's first
                // value.
                ISheet vendite = libro.GetSheet("Sales");
                Assert.Equal("Qty", vendite.GetRow(0).GetCell(1).StringCellValue);
                Assert.Equal("A1", vendite.GetRow(1).GetCell(0).StringCellValue);

                // A chart's sheet has the series names on row 0 from column 1 and one label per
                // row below: Feb is the second label, so it sits on row 2 with the series' second
                // value, 12.5, beside it.
                ISheet mesi = libro.GetSheet("By month");
                Assert.Equal("2026", mesi.GetRow(0).GetCell(1).StringCellValue);
                Assert.Equal("Feb", mesi.GetRow(2).GetCell(0).StringCellValue);
                Assert.Equal(12.5, mesi.GetRow(2).GetCell(1).NumericCellValue);
            }
        }

        [Fact]
        public void NomeFile_TurnsTheCharactersAFileNameMayNotHoldIntoUnderscores()
        {
            // Each slash becomes an underscore, and the extension follows after a dot.
            Assert.Equal("Sales 1_2_3.pdf", FileAssistenteIa.NomeFile("Sales 1/2/3", "pdf"));
        }
    }
}
