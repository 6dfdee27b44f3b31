namespace Common.Model.Filter
{
    /// <summary>
    /// The filter of the server configuration request.
    /// </summary>
    public class ServerConfigFilter : GenericFilter
    {
        public ServerConfigFilter(bool isExport = false, bool fillServers = false)
            : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Whether the maps to every slave server are read too.
        /// </summary>
        public bool LoadAllSlave { get; set; }

        /// <summary>
        /// Whether the images are read too.
        /// </summary>
        public bool LoadImage { get; set; }
    }
}
