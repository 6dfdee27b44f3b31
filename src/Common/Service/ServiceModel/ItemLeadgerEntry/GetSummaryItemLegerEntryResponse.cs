/*
 * Summarises the matching stock movements: the int TotalItemLeadgerEntry counts them, and each
 * double holds the total for one kind of movement, with Total as the overall figure.
 */
namespace Common.Service.ServiceModel.ItemLeadgerEntry
{
    public class GetSummaryItemLegerEntryResponse : ResponseBase
    {
        public int TotalItemLeadgerEntry { get; set; }

        public double TotalSellReversal { get; set; }

        public double TotalPositiveAdjust { get; set; }

        public double TotalNegativeAdjust { get; set; }

        public double TotalBuyReturned { get; set; }

        public double TotalSellReturned { get; set; }

        public double TotalSell { get; set; }

        public double TotalBuy { get; set; }

        public double Total { get; set; }
    }
}
