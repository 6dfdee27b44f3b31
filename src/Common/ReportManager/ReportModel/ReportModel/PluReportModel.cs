/*
 * Builds one row of the PLU list report by joining a PLU with the scale it is assigned to.
 */
using Common.Model;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// One line of the PLU list report: the PLU with the scale it belongs to.
    /// </summary>
    public class PluReportModel
    {
        /// <summary>
        /// The scale may be null, which leaves Balance and IpBalance null, but the PLU must not be.
        /// PluType is stored as the text that ToString gives for it.
        /// </summary>
        public PluReportModel(BalanceModel balance, PluModel plu)
        {
            Balance = balance?.Balance;
            IpBalance = balance?.IpBalance;
            PluType = plu.PluType.ToString();
            Plu = plu.PLU;
            Family = plu.Family;
            ItemCode = plu.ItemCode;
            Description = plu.ItemDescription;
            VariablePrice = plu.VariablePrice;
            Price = plu.Price;
        }

        public string Balance { get; set; }

        public string IpBalance { get; set; }

        public string PluType { get; set; }

        public int Plu { get; set; }

        public int? Family { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        public bool VariablePrice { get; set; }

        public double Price { get; set; }
    }
}
