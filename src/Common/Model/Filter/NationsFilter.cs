namespace Common.Model.Filter
{
    public class NationsFilter : GenericFilter
    {
        public NationsFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Every nation, not one page of them.
        /// </summary>
        public bool All { get; set; }
    }
}
