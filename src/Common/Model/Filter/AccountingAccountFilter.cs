namespace Common.Model.Filter
{
    public class AccountingAccountFilter : GenericFilter
    {
        public AccountingAccountFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Every account, not one page of them.
        /// </summary>
        public bool All { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string AccountingAccount { get; set; }

        /// <summary>
        /// True: only the main accounts, not the sub-accounts.
        /// </summary>
        public bool MainAccountOnly { get; set; }
    }
}
