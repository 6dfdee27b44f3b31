using System;
using System.Runtime.Serialization;
using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Selects documents. A null criterion does not filter.
    /// </summary>
    public class DocumentsFilter : GenericFilter
    {
        public DocumentsFilter()
        {
        }

        public DocumentsFilter(int document_type)
        {
            Document_type = document_type;
        }

        public DocumentsFilter(bool activeUser, DocumentType documentType, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            ActiveUser = activeUser;
            DocumentType = documentType;
            Document_type = (int)documentType;
        }

        /// <summary>
        /// Only the documents of the logged-in user.
        /// </summary>
        public bool ActiveUser { get; set; }

        public DocumentType? DocumentType { get; set; }

        public int? Document_type { get; set; }

        /// <summary>
        /// Documents dated from this day on.
        /// </summary>
        public DateTime? DateFrom { get; set; }

        /// <summary>
        /// Documents dated up to this day.
        /// </summary>
        public DateTime? DateTo { get; set; }

        /// <summary>
        /// The other name of DateFrom.
        /// </summary>
        [IgnoreDataMember]
        public DateTime? FromDate
        {
            get { return DateFrom; }
            set { DateFrom = value; }
        }

        /// <summary>
        /// The other name of DateTo.
        /// </summary>
        [IgnoreDataMember]
        public DateTime? ToDate
        {
            get { return DateTo; }
            set { DateTo = value; }
        }

        /// <summary>
        /// Only the closed documents (true) or only the open ones (false).
        /// </summary>
        public bool? Closed { get; set; }

        public string DocumentCode { get; set; }

        /// <summary>
        /// True: DocumentCode must match the whole code, not a part of it.
        /// </summary>
        public bool ExactCode { get; set; }

        public long? WarehouseId { get; set; }

        public long? CustomerId { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// Only the confirmed documents (true) or only the unconfirmed ones (false).
        /// </summary>
        public bool? Confirmed { get; set; }

        /// <summary>
        /// Only the paid documents (true) or only the unpaid ones (false).
        /// </summary>
        public bool? Paid { get; set; }

        /// <summary>
        /// Only the documents associated with another one (true) or only the others (false).
        /// </summary>
        public bool? Associated { get; set; }

        /// <summary>
        /// Documents left out of the answer.
        /// </summary>
        public long[] ExcludeIDs { get; set; }

        /// <summary>
        /// The documents are asked for to be paid: the server fills in TotalToPaid.
        /// </summary>
        public bool ForPayments { get; set; }
    }
}
