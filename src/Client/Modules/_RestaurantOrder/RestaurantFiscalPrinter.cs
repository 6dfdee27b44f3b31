using CashRt;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using NerpLabels._Labels;
using StandardHelper.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Client.Modules._RestaurantOrder
{
    /// <summary>
    /// Emette lo scontrino fiscale della quota di un conto (conto alla romana).
    /// Le righe della quota vengono stampate con il reparto IVA corretto, cosi' la
    /// chiusura fiscale giornaliera totalizza per aliquota.
    /// </summary>
    public static class RestaurantFiscalPrinter
    {
        #region Quota con importo deciso dall'operatore

        /// <summary>
        /// Stampa lo scontrino fiscale di una quota: una sola riga per aliquota IVA
        /// presente nel conto, in proporzione all'importo della quota.
        /// </summary>
        public static bool PrintQuotaByAmount(
            Dispatcher dispatcher,
            IEnumerable<DocumentLinesModel> billLines,
            double quotaAmount,
            QuotaPayment payment,
            bool withOrderRecap,
            out string ticketNo,
            out string error)
        {
            // A null bill is treated as empty. buildSellRowsByAmount then rejects it because its
            // total is not positive. Rows deleted from the order are left out, as the bill leaves
            // them out.
            DocumentLinesModel[] lines = (billLines ?? System.Array.Empty<DocumentLinesModel>())
                .Where(l => l.KitchenStatus != Common.Enum.RestaurantOrderRowStatus.RowDeleted).ToArray();
            SellRow[] sellRows = buildSellRowsByAmount(lines, quotaAmount, out error);
            if (sellRows == null)
            {
                ticketNo = null;
                return false;
            }

            // The recap lists every bill line even though the receipt shows only the share. It
            // therefore also prints the bill total and the share amount.
            string[] extraEndStrings = withOrderRecap ? buildOrderRecap(lines, quotaAmount) : null;
            return print(dispatcher, sellRows, payment, extraEndStrings, out ticketNo, out error);
        }

        #endregion

        #region Print

        /// <summary>
        /// Stampa lo scontrino fiscale della quota. Restituisce false se il misuratore
        /// fiscale non e' configurato o se la stampa fallisce.
        /// </summary>
        public static bool PrintQuota(
            Dispatcher dispatcher,
            IEnumerable<DocumentLinesModel> lines,
            QuotaPayment payment,
            out string ticketNo,
            out string error)
        {
            DocumentLinesModel[] documentLines = (lines ?? System.Array.Empty<DocumentLinesModel>()).ToArray();
            // An empty list is rejected here, since the register cannot issue a receipt with no
            // rows.
            if (documentLines.Length == 0)
            {
                ticketNo = null;
                error = Labels.NoLineToPrint;
                return false;
            }

            SellRow[] sellRows = buildSellRows(documentLines, out error);
            if (sellRows == null)
            {
                ticketNo = null;
                return false;
            }

            return print(dispatcher, sellRows, payment, null, out ticketNo, out error);
        }

        /// <summary>
        /// Routine comune di stampa: apre il misuratore fiscale, emette lo scontrino e lo
        /// chiude sempre. <paramref name="extraEndStrings"/> sono righe testuali
        /// facoltative stampate in coda allo scontrino (recap ordinativo).
        /// </summary>
        private static bool print(
            Dispatcher dispatcher,
            SellRow[] sellRows,
            QuotaPayment payment,
            string[] extraEndStrings,
            out string ticketNo,
            out string error)
        {
            ticketNo = null;
            error = null;
            ICashRt cashRt = null;
            try
            {
                // The daily-closing callback always returns false, so printing a share never
                // triggers the fiscal daily closing.
                cashRt = new CashFactory(dispatcher).CreateCashRt(new DoDailyClosing(() => false));
                if (cashRt == null)
                {
                    error = Labels.FiscalPrinterNotConfigured;
                    return false;
                }

                // ticketNo is passed by ref and filled in by the register only when the sale goes
                // through. On failure it stays null.
                if (!cashRt.Sell(sellRows, buildPayments(payment, sellRows, extraEndStrings), null, ref ticketNo))
                {
                    error = Labels.FiscalPrintFailed;
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                error = ex.Message;
                return false;
            }
            finally
            {
                // Close runs even after a failure, and any error it throws is only logged. This
                // keeps the result and error message of the sale itself.
                try
                {
                    // cashRt can still be null if CreateCashRt threw or returned null.
                    cashRt?.Close();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }

        /// <summary>
        /// Costruisce le righe fiscali: una per ogni riga conto, con il reparto che
        /// corrisponde all'aliquota IVA e importo = totale riga (IVA inclusa).
        /// Ritorna null se un'aliquota non e' mappata.
        /// </summary>
        private static SellRow[] buildSellRows(DocumentLinesModel[] lines, out string error)
        {
            error = null;
            List<SellRow> rows = new List<SellRow>();
            foreach (DocumentLinesModel line in lines)
            {
                int department = departmentFromVat(line.VatValue);
                if (department == 0)
                {
                    error = string.Format(Labels.VatNotValidForFiscalPrint, line.VatValue, line.Description);
                    return null;
                }

                string description;
                int quantity;
                // A whole quantity is printed as is. A fractional one, such as 0.5 kg, cannot be
                // an integer register quantity. In that case the price stays the line total and
                // the quantity moves into the description.
                if (line.Quantity % 1 == 0)
                {
                    description = line.Description;
                    quantity = line.Quantity.ToInt();
                }
                else
                {
                    // Lines with a HalfGroupId print as a single unit with the plain description,
                    // without the fractional quantity text.
                    if (!string.IsNullOrEmpty(line.HalfGroupId))
                    {
                        description = line.Description;
                        quantity = 1;
                    }
                    else
                    {
                        description = line.Description + " " + Math.Round(line.Quantity, 3).ToString("0.000") + " ";
                        // Quantity is 1 because Price (the line total) already carries the
                        // line's sign. A negative fractional line therefore prints as negative.
                        quantity = 1;
                    }
                }

                rows.Add(new SellRow
                {
                    Department = department,
                    Description = description,
                    Discount = 0,
                    Increments = 0,
                    Free = false,
                    Return = false,
                    Price = line.TotalLineVat,
                    Quantity = quantity
                });
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Reparti configurati sul misuratore: 1=non imponibile, 2=4%, 3=5%, 4=10%, 5=22%.
        /// Confronto sull'aliquota arrotondata a 2 decimali.
        /// </summary>
        private static int departmentFromVat(double vatValue)
        {
            double roundedVat = Math.Round(vatValue, 2);
            // Exact comparison on doubles works only because both sides pass through Math.Round(…,
            // 2). Any rate not in this list returns 0, which callers treat as "not mapped" and use
            // to abort the whole receipt.
            if (roundedVat == 0.22)
                return 5;
            if (roundedVat == 0.1)
                return 4;
            if (roundedVat == 0.05)
                return 3;
            if (roundedVat == 0.04)
                return 2;
            if (roundedVat == 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Costruisce UNA riga fiscale per aliquota IVA presente nel conto: il reparto e'
        /// quello dell'aliquota e l'importo e' la parte della quota proporzionale al totale
        /// delle righe di quell'IVA sul totale del conto (riga forfettaria, non si rimuovono
        /// righe dal conto). Le righe emesse sommate tornano all'importo della quota.
        /// Ritorna null se l'importo o il totale del conto non e' positivo o se un'aliquota
        /// non e' mappata sul misuratore fiscale.
        /// </summary>
        private static SellRow[] buildSellRowsByAmount(DocumentLinesModel[] billLines, double quotaAmount, out string error)
        {
            error = null;
            // A zero or negative quota would give no sellable rows, so printing stops here.
            if (quotaAmount <= 0)
            {
                error = Labels.NoLineToPrint;
                return null;
            }

            // quotaAmount e' il totale che lo scontrino deve restituire: si ripartisce in
            // proporzione al peso di ogni aliquota sul totale del conto.
            double total = Math.Round(billLines.Sum(l => l.TotalLineVat), 2);
            // A zero or negative bill total would make the proportion undefined or flip its sign,
            // so nothing is printed.
            if (total <= 0)
            {
                error = Labels.NoLineToPrint;
                return null;
            }

            // Lines are grouped on the VAT rate rounded to 2 decimals, the same rounding
            // departmentFromVat applies. This keeps rates like 0.1 and 0.1000001 in one
            // department. Groups whose net amount is zero or negative, such as a fully refunded
            // rate, are left out.
            var byVat = billLines
                .GroupBy(l => Math.Round(l.VatValue, 2))
                .Select(g => new { Vat = g.Key, Amount = Math.Round(g.Sum(l => l.TotalLineVat), 2) })
                .Where(g => g.Amount > 0)
                .OrderByDescending(g => g.Amount)
                .ToArray();

            List<SellRow> rows = new List<SellRow>();
            double allocated = 0;
            for (int i = 0; i < byVat.Length; i++)
            {
                int department = departmentFromVat(byVat[i].Vat);
                if (department == 0)
                {
                    error = string.Format(Labels.VatNotValidForFiscalPrint, byVat[i].Vat, Labels.QuotaOnBill);
                    return null;
                }

                // The first group, which has the largest amount after the descending sort, starts
                // at 0. It is set to the remainder after the loop, so its own proportional share
                // is never computed.
                double portion = i == 0
                    ? 0
                    : Math.Round(quotaAmount * (byVat[i].Amount / total), 2);
                if (i > 0)
                    allocated += portion;

                rows.Add(new SellRow
                {
                    Department = department,
                    Description = Labels.QuotaOnBill,
                    Discount = 0,
                    Increments = 0,
                    Free = false,
                    Return = false,
                    Price = portion,
                    Quantity = 1
                });
            }

            // Il primo reparto prende il resto e assorbe l'arrotondamento: la somma combacia
            // sempre con l'importo della quota (niente pezzi da 1 cent mancanti).
            rows[0].Price = Math.Round(quotaAmount - allocated, 2);

            // Rows rounding to zero or below are dropped, since a department row without an amount
            // is not printed. Example: a 0.001 share of a 5.00 quota rounds to 0.00.
            return rows.Where(r => r.Price > 0).ToArray();
        }

        /// <summary>
        /// Costruisce il recap dell'ordinativo stampato in coda allo scontrino fiscale: un
        /// avviso di pagamento parziale, una riga con il totale del conto e la quota,
        /// l'intestazione del recap e una riga per ogni riga del conto (qty + descrizione
        /// troncata a 22 caratteri + totale riga IVA inclusa).
        /// </summary>
        private static string[] buildOrderRecap(DocumentLinesModel[] billLines, double quotaAmount)
        {
            double total = Math.Round(billLines.Sum(l => l.TotalLineVat), 2);
            List<string> recap = new List<string>
            {
                Labels.PartialPaymentNotice,
                Labels.Total + " " + total.ToString("0.00") + " - " + Labels.QuotaOnBill + " " + quotaAmount.ToString("0.00"),
                Labels.OrderRecap
            };
            foreach (DocumentLinesModel line in billLines)
            {
                string description = line.Description ?? string.Empty;
                // The description is cut at 22 characters, so the recap line fits the receipt
                // width. A null description prints as empty.
                if (description.Length > 22)
                    description = description.Substring(0, 22);
                // The quantity format "0.##" shows up to two decimals, for example 0.5x or 2x.
                recap.Add(line.Quantity.ToString("0.##") + "x " + description + " " + line.TotalLineVat.ToString("0.00"));
            }
            return recap.ToArray();
        }

        private static Payments buildPayments(QuotaPayment payment, SellRow[] sellRows, string[] extraEndStrings)
        {
            List<string> endStrings = new List<string>();
            if (extraEndStrings != null)
                endStrings.AddRange(extraEndStrings);
            // The operator's username is printed as the last end line, after any recap lines, and
            // only when one is logged in.
            string username = Common.GlobalProperties.GlobalProperty.Instance().Token?.User?.Username;
            if (!username.IsNullOrEmpties())
                endStrings.Add(username);

            return new Payments
            {
                Tickets = new double[] { },
                Total = Math.Round(sellRows.Sum(s => s.Price), 2),
                TotalCash = payment.PaymentCash ?? 0,
                TotalCard = payment.PaymentPos ?? 0,
                TotalTicket = payment.PaymentTicket ?? 0,
                TotalCoupon = payment.PaymentCoupon ?? 0,
                TotalFidelity = payment.PaymentFidelity ?? 0,
                TotalCheck = payment.PaymentBankCheck ?? 0,
                TotalCredit = payment.Credits ?? 0,
                TotalDiscount = 0,
                TotalIncrements = 0,
                Rest = payment.CashChange ?? 0,
                Arr = 0,
                EndStrings = endStrings.ToArray(),
                PosPayment = new string[] { }
            };
        }

        #endregion

        #region QuotaPayment

        /// <summary>
        /// Pagamento della quota rilevato al momento dell'incasso, con il resto in contanti.
        /// </summary>
        public sealed class QuotaPayment
        {
            public double? PaymentCash { get; set; }
            public double? PaymentPos { get; set; }
            public double? PaymentTicket { get; set; }
            public double? PaymentCoupon { get; set; }
            public double? PaymentFidelity { get; set; }
            public double? PaymentBankCheck { get; set; }
            public double? Credits { get; set; }
            public double? CashChange { get; set; }
        }

        #endregion
    }
}
