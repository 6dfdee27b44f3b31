namespace Common.Model.Filter
{
    public class CapTableFilter : GenericFilter
    {
        public CapTableFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// The postal code whose places are asked for.
        /// </summary>
        public string CAP { get; set; }
    }
}
