using System;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A slave server of a master server: where it is, its database, whether it takes data and
    /// imports, and the state and times of its last exchange.
    /// </summary>
    public class ServerSlaveModel : Models
    {
        public string Name { get; set; }

        public ServerType ServerType { get; set; }

        /// <summary>
        /// The server's kind as the list shows it.
        /// </summary>
        public string _ServerTypeLocal
        {
            get { return ServerType.ToString(); }
        }

        public string Ip { get; set; }

        public int? Port { get; set; }

        public string DbName { get; set; }

        public string DbAddress { get; set; }

        /// <summary>
        /// Whether the master imports the server's data.
        /// </summary>
        public bool Import { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// The price group the server sells with, when not the default one.
        /// </summary>
        public long? SpecificPriceGroupID { get; set; }

        public State State { get; set; }

        public DateTime? LastUpdate { get; set; }

        public DateTime? LastImport { get; set; }
    }
}
