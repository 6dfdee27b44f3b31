namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// The server's alert thresholds: days ahead for lots (critical and important), overdue days,
    /// payment and promotion days, hours before a critical alert comes back and the AI credit
    /// below which it is reported.
    /// </summary>
    public class ImpostazioniAvvisiModel
    {
        public int? LottiCritici { get; set; }

        public int? LottiImportanti { get; set; }

        public int? Scaduti { get; set; }

        public int? Pagamenti { get; set; }

        public int? Promo { get; set; }

        public int? RipetiCriticiOre { get; set; }

        public double? CreditoIaSotto { get; set; }
    }
}
