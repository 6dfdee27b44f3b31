using System;
using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Selects documents of one kind by the keys of their warehouse, supplier and numeration
    /// (0 does not filter); a null criterion does not filter.
    /// </summary>
    public class DocumentsCollectionsFilter : GenericFilter
    {
        /// <summary>
        /// The server opens a transaction for the documents it returns.
        /// </summary>
        public bool CreateTransaction { get; set; }

        public DocumentType TypeDocument { get; set; }

        public string DocumentCode { get; set; }

        public long Warehouse { get; set; }

        public long Supplier { get; set; }

        public long Numeration { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        /// <summary>
        /// Only the documents associated with another one (true) or only the others (false).
        /// </summary>
        public bool? Associated { get; set; }
    }
}
