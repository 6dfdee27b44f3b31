using Common.Enum;

namespace Common.Model.Filter
{
    public class NumerationsFilter : GenericFilter
    {
        public NumerationsFilter(NumerationType? numerationType = null, string prefix = "", string suffix = "", long? id = null, bool isExport = false, bool fillServers = false, bool isDocument = false) : base(isExport, fillServers)
        {
            IsDocument = isDocument;
            NumerationType = numerationType;
            Prefix = prefix;
            Suffix = suffix;
            ID = id;
        }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public NumerationType? NumerationType { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Suffix { get; set; }

        /// <summary>
        /// Only the open (false) or the closed (true) numerations; null does not filter.
        /// </summary>
        public bool? Closed { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Only the series of cash operations (true) or the others (false); null does not filter.
        /// </summary>
        public bool? CashOperation { get; set; }

        /// <summary>
        /// Only the series of documents (the documents lists ask for those).
        /// </summary>
        public bool IsDocument { get; set; }
    }
}
