using Common.Enum;

namespace Common.Model
{
    public class PaymentMethodsModel : Models
    {
        public string PaymentMethods { get; set; }

        public FattElettPaymentType FattElettPaymentType { get; set; }

        /// <summary>
        /// FattElettPaymentType as its integer value, for the combo box that edits it.
        /// </summary>
        public int _FattElettPaymentType
        {
            get { return (int)FattElettPaymentType; }
            set { FattElettPaymentType = (FattElettPaymentType)value; }
        }
    }
}
