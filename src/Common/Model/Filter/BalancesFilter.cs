namespace Common.Model.Filter
{
    public class BalancesFilter : GenericFilter
    {
        public BalancesFilter(string balance = null, long? id = null, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            Balance = balance;
            ID = id;
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Balance { get; set; }

        /// <summary>
        /// Whether the server sends each scale's PLU list.
        /// </summary>
        public bool WithPlu { get; set; }
    }
}
