using System;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// One movement of an item's stock: when, why, in which warehouse, by which document, how much.
    /// </summary>
    public class ItemLeadgerEntryModel : Models
    {
        public DateTime EntryDate { get; set; }

        public EntryType EntryType { get; set; }

        /// <summary>
        /// EntryType as its number, for the grids' enum columns.
        /// </summary>
        public int EntryTypeInt
        {
            get { return (int)EntryType; }
            set { EntryType = (EntryType)value; }
        }

        public string Warehouse { get; set; }

        public DocumentType DocumentType { get; set; }

        /// <summary>
        /// DocumentType as its number, for the grids' enum columns.
        /// </summary>
        public int DocumentTypeInt
        {
            get { return (int)DocumentType; }
            set { DocumentType = (DocumentType)value; }
        }

        public string DocumentCode { get; set; }

        /// <summary>
        /// The document that made the entry; null when no document did.
        /// </summary>
        public long? DocumentId { get; set; }

        /// <summary>
        /// The document line that made the entry.
        /// </summary>
        public long? DocumentLineId { get; set; }

        /// <summary>
        /// Whether the server has applied the entry.
        /// </summary>
        public bool Processed { get; set; }

        public string ItemCode { get; set; }

        /// <summary>
        /// The supplier's name, as the lists show it.
        /// </summary>
        public string Supplier { get; set; }

        public double Quantity { get; set; }

        public string Lot { get; set; }

        public DateTime? Expiration { get; set; }
    }
}
