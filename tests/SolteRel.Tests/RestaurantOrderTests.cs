/*
 * Checks two parts of the restaurant payment. The first is the fiscal rows built from bill lines,
 * with or without a share amount. The second is the set of changed lines, found by comparing a
 * snapshot of an order with its later state. The row builders run through buildRows, which passes
 * the arguments and reads back the error left in the out parameter. The change test must take the
 * snapshot, then edit the order, then build.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CashRt;
using Client.Modules._RestaurantOrder;
using Common.Enum;
using Common.Model;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// The rules the restaurant payment rests on: the fiscal rows RestaurantFiscalPrinter builds
    /// for a bill or a share of it (its builders are private and the printing around them needs a
    /// dispatcher, so they are reached through reflection), and the line changes sent to the
    /// server when a bill's rows are split.
    /// </summary>
    public class RestaurantOrderTests
    {
        [Fact]
        public void ShareByAmount_OneRowPerVatRate_TheLargestTakesTheRounding()
        {
            DocumentLinesModel[] bill =
            {
                new DocumentLinesModel { Description = "Pizza", Quantity = 1, VatValue = 0.22, TotalLineVat = 10 },
                new DocumentLinesModel { Description = "Water", Quantity = 2, VatValue = 0.1, TotalLineVat = 5 },
            };

            // The share of 10.0 is split over the two VAT rates in proportion to their totals: 10
            // of 15 gives 6.666…, kept as 6.67, and 5 of 15 gives 3.333…, kept as 3.33. Together
            // they make exactly 10.00.
            SellRow[] rows = buildRows("buildSellRowsByAmount", bill, 10.0, out string error);

            Assert.Null(error);
            Assert.Equal(new[] { 5, 4 }, rows.Select(r => r.Department));
            Assert.Equal(new[] { 6.67, 3.33 }, rows.Select(r => r.Price));
            Assert.All(rows, r => Assert.Equal(1, r.Quantity));
        }

        [Fact]
        public void RowsOfLines_AFractionalQuantityPrintsAsOneUnitWithTheQuantityInTheText()
        {
            DocumentLinesModel[] lines =
            {
                new DocumentLinesModel { Description = "Cheese", Quantity = 0.5, VatValue = 0.04, TotalLineVat = 7.5 },
                new DocumentLinesModel { Description = "Cheese", Quantity = -0.5, VatValue = 0.04, TotalLineVat = -7.5 },
            };

            // With no share amount, buildRows passes only the lines and the out slot, and the
            // error is discarded here.
            SellRow[] rows = buildRows("buildSellRows", lines, null, out _);

            Assert.Equal(2, rows[0].Department);
            // The expected quantity is formatted with the current culture, so the assertion holds
            // whatever decimal separator the machine uses.
            Assert.Equal("Cheese " + 0.5.ToString("0.000") + " ", rows[0].Description);
            // A returned fraction keeps its negative total: one unit, so price times quantity
            // stays negative like the payment.
            Assert.Equal(new[] { 1, 1 }, rows.Select(r => r.Quantity));
            Assert.Equal(new[] { 7.5, -7.5 }, rows.Select(r => r.Price));
        }

        [Fact]
        public void OrderChanges_SendTheChangedTheNewAndTheDroppedLines()
        {
            DocumentsModel order = new DocumentsModel
            {
                DocLinesModel = new List<DocumentLinesModel>
                {
                    new DocumentLinesModel { ID = 1, Description = "Pizza", Quantity = 3 },
                    new DocumentLinesModel { ID = 2, Description = "Water", Quantity = 1 },
                    new DocumentLinesModel { ID = 3, Description = "Wine", Quantity = 1 },
                },
            };
            // Build compares the order against this snapshot, so the snapshot must come before any
            // edit.
            IReadOnlyDictionary<string, string> before = RestaurantOrderChanges.Snapshot(order);

            order.DocLinesModel[0].Quantity = 2;
            order.DocLinesModel.RemoveAt(1);
            // The new line has no ID set, so only its LineGuid picks it out among the changes.
            order.DocLinesModel.Add(new DocumentLinesModel { Description = "Pizza", Quantity = 1, LineGuid = "g1" });

            DocumentLinesModel[] changes = RestaurantOrderChanges.Build(before, order).Changes;

            Assert.Equal(3, changes.Length);
            Assert.Equal(2, changes.Single(l => l.ID == 1).Quantity);
            Assert.Equal(RestaurantOrderRowStatus.RowDeleted, changes.Single(l => l.ID == 2).KitchenStatus);
            Assert.Contains(changes, l => l.LineGuid == "g1");
        }

        private static SellRow[] buildRows(string builder, DocumentLinesModel[] lines, double? quotaAmount, out string error)
        {
            // GetMethod returns null for an unknown name, and the Invoke below then throws a
            // NullReferenceException.
            MethodInfo method = typeof(RestaurantFiscalPrinter).GetMethod(builder, BindingFlags.NonPublic | BindingFlags.Static);
            object[] arguments = quotaAmount.HasValue ? new object[] { lines, quotaAmount.Value, null } : new object[] { lines, null };
            SellRow[] rows = (SellRow[])method.Invoke(null, arguments);
            // Reflection copies an out argument back into the arguments array, so the error sits
            // in the last slot whichever builder ran.
            error = (string)arguments[arguments.Length - 1];
            return rows;
        }
    }
}
