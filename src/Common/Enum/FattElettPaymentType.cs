namespace Common.Enum
{
    /// <summary>
    /// The payment method codes of the Italian electronic invoice (ModalitaPagamento MP01 to MP23),
    /// which a payment method is sent as.
    /// </summary>
    public enum FattElettPaymentType
    {
        None = 0,
        /// <summary>MP01.</summary>
        MP01 = 1,
        /// <summary>MP02.</summary>
        MP02 = 2,
        /// <summary>MP03.</summary>
        MP03 = 3,
        /// <summary>MP04.</summary>
        MP04 = 4,
        /// <summary>MP05.</summary>
        MP05 = 5,
        /// <summary>MP06.</summary>
        MP06 = 6,
        /// <summary>MP07.</summary>
        MP07 = 7,
        /// <summary>MP08.</summary>
        MP08 = 8,
        /// <summary>MP09.</summary>
        MP09 = 9,
        /// <summary>MP10.</summary>
        MP10 = 10,
        /// <summary>MP11.</summary>
        MP11 = 11,
        /// <summary>MP12.</summary>
        MP12 = 12,
        /// <summary>MP13.</summary>
        MP13 = 13,
        /// <summary>MP14.</summary>
        MP14 = 14,
        /// <summary>MP15.</summary>
        MP15 = 15,
        /// <summary>MP16.</summary>
        MP16 = 16,
        /// <summary>MP17.</summary>
        MP17 = 17,
        /// <summary>MP18.</summary>
        MP18 = 18,
        /// <summary>MP19.</summary>
        MP19 = 19,
        /// <summary>MP20.</summary>
        MP20 = 20,
        /// <summary>MP21.</summary>
        MP21 = 21,
        /// <summary>MP22.</summary>
        MP22 = 22,
        /// <summary>MP23.</summary>
        MP23 = 23
    }
}
