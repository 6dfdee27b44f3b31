using System;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// One AI reading of a supplier document: when and by whom, what was read, its outcome, duration and cost, and the credit left after it.
    /// </summary>
    public class LetturaIaModel
    {
        public DateTime ReadingDate { get; set; }

        public string UserName { get; set; }

        public string Context { get; set; }

        public string DocumentType { get; set; }

        public string SupplierName { get; set; }

        public string DocumentNumber { get; set; }

        public int Pages { get; set; }

        public bool Success { get; set; }

        public string Message { get; set; }

        public decimal TotalSeconds { get; set; }

        public decimal CostEur { get; set; }

        public decimal BalanceAfter { get; set; }

        public string Files { get; set; }
    }
}
