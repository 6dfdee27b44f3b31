namespace Common.Model.Filter
{
    public class ServerSlaveFilter : GenericFilter
    {
        public ServerSlaveFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Every slave server, not one page of them.
        /// </summary>
        public bool All { get; set; }
    }
}
