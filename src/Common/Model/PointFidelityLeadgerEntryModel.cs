using System;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// One movement of a customer's fidelity points: when, why, in which warehouse, by which document, how many.
    /// </summary>
    public class PointFidelityLeadgerEntryModel : Models
    {
        public DateTime? EntryDate { get; set; }

        public PointEntryType PointEntryType { get; set; }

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

        /// <summary>
        /// The customer's name, as the lists show it.
        /// </summary>
        public string Customer { get; set; }

        /// <summary>
        /// The points moved.
        /// </summary>
        public int Quantity { get; set; }
    }
}
