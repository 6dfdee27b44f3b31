using System;
using ServiceStack;

namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>
    /// Imports again the tills' sales of the day given.
    /// </summary>
    public class ReImportDailySellRequest : IReturn<ReImportDailySellResponse>
    {
        public ReImportDailySellRequest(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; set; }
    }
}
