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
    }
}
