using System;
using System.Collections.Generic;

namespace Client.Modules._Documents.Wizard
{
    public partial class Wizard_SuppInvoice
    {
        /// <summary>
        /// The taxable amounts per VAT rate (a fraction: 0.22) that the XML import balances: the
        /// invoice's are added, those of the packing slips and of the imported lines subtracted.
        /// </summary>
        private struct VatBalance
        {
            public Dictionary<double, double> diff;
        }

        /// <summary>
        /// Adds amount to the rate's balance; rates are rounded to 4 decimals, so a rate read as
        /// 22/100 and a line's 0.22 meet under one key.
        /// </summary>
        private static void addToVatBalance(double vatRate, double amount, ref VatBalance vatBalance)
        {
            double key = Math.Round(vatRate, 4);
            vatBalance.diff[key] = (vatBalance.diff.TryGetValue(key, out double sum) ? sum : 0) + amount;
        }
    }
}
