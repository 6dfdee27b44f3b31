// Stands in for the CashRt fiscal printer driver (a device; NuGet does not serve it): a plain
// fiscal printer that holds the receipts it is given instead of printing them.

using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace CashRt
{
    /// <summary>
    /// A fiscal printer with no device: each receipt it is sold is kept in one journal shared by
    /// every instance, and its number is its place in that journal. After Close it sells nothing.
    /// </summary>
    public class CashRtStandIn : ICashRt
    {
        #region Members

        private static readonly object _journalLock = new object();
        private static readonly List<Receipt> _journal = new List<Receipt>();

        private readonly Dispatcher _dispatcher;
        private readonly DoDailyClosing _doDailyClosing;
        private bool _closed;

        #endregion Members

        public CashRtStandIn(Dispatcher dispatcher, DoDailyClosing doDailyClosing)
        {
            _dispatcher = dispatcher;
            _doDailyClosing = doDailyClosing;
        }

        public bool Sell(SellRow[] rows, Payments payments, string lotteryCode, ref string ticketNo)
        {
            if (_closed)
                throw new InvalidOperationException("The fiscal printer is closed.");

            lock (_journalLock)
            {
                _journal.Add(new Receipt(rows, payments, lotteryCode));
                ticketNo = _journal.Count.ToString("0000");
            }
            return true;
        }

        public void Close()
        {
            _closed = true;
        }

        /// <summary>
        /// A receipt as it was given.
        /// </summary>
        private sealed class Receipt
        {
            public Receipt(SellRow[] rows, Payments payments, string lotteryCode)
            {
                Rows = rows;
                Payments = payments;
                LotteryCode = lotteryCode;
            }

            public SellRow[] Rows { get; }

            public Payments Payments { get; }

            public string LotteryCode { get; }
        }
    }
}
