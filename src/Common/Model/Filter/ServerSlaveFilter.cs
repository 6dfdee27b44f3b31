using Common.Enum;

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

        /// <summary>
        /// Whether the maps to every slave server are read too.
        /// </summary>
        public bool LoadAllSlave { get; set; }

        /// <summary>
        /// Whether the images are read too.
        /// </summary>
        public bool LoadImage { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public ServerType? ServerType { get; set; }
    }
}
