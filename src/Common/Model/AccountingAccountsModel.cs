namespace Common.Model
{
    /// <summary>
    /// An account of the chart of accounts: a main account, with its sub-accounts, or a
    /// sub-account of a main account.
    /// </summary>
    public class AccountingAccountsModel : Models
    {
        /// <summary>
        /// The account's name.
        /// </summary>
        public string AccountingAccount { get; set; }

        /// <summary>
        /// The account's short code (1 to 10 characters).
        /// </summary>
        public string AccountingAccountShort { get; set; }

        public string Description { get; set; }

        public bool IsSubAccount { get; set; }

        /// <summary>
        /// The main account a sub-account belongs to; 0 for a main account.
        /// </summary>
        public long MainAccountID { get; set; }

        /// <summary>
        /// The sub-accounts of a main account.
        /// </summary>
        public AccountingAccountsModel[] SubAccounts { get; set; }

        /// <summary>
        /// True for an account the system created, which may not be deleted.
        /// </summary>
        public bool BySystem { get; set; }

        /// <summary>
        /// The account's balance.
        /// </summary>
        public double Value { get; set; }
    }
}
