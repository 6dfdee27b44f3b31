using StandardHelper.Enum;

namespace StandardHelper.Models
{
    /// <summary>
    /// A till operation of a till sale document that is not a sale: who did it on which till,
    /// and how much it changed each way of payment (CreationDate is when).
    /// </summary>
    public class CashOperationModel : Common.Model.Models
    {
        public CashOperationType OperationType { get; set; }

        public string Operator { get; set; }

        public string CashName { get; set; }

        public double CashVariation { get; set; }

        public double PosVariation { get; set; }

        public double TicketVariation { get; set; }

        public double CouponVariation { get; set; }

        public double FidelityVariation { get; set; }

        public double CreditVariation { get; set; }

        public double TotalVariation { get; set; }

        public string AdditionalInfo { get; set; }
    }
}
