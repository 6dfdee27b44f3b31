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
        /// The documents of one kind; doDefault starts from the lists' default criterion (the
        /// documents of the current year), false from none.
        /// </summary>
        public DocumentsFilter(DocumentType documents, bool doDefault) : this(false, documents)
        {
            if (doDefault)
                DateFrom = StandardHelper.Helper.DateTimeHelper.GetFirstOfTheYears();
        }

        /// <summary>
        /// Only the documents of the logged-in user.
        /// </summary>
        public bool ActiveUser { get; set; }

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
        /// The other name of Closed.
        /// </summary>
        [IgnoreDataMember]
        public bool? Close
        {
            get { return Closed; }
            set { Closed = value; }
        }

        public string DocumentCode { get; set; }

        /// <summary>
        /// True: DocumentCode must match the whole code, not a part of it.
        /// </summary>
        public bool ExactCode { get; set; }

        public long? WarehouseId { get; set; }

        public long? CustomerId { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// The other name of WarehouseId.
        /// </summary>
        [IgnoreDataMember]
        public long? ID_Warehouse
        {
            get { return WarehouseId; }
            set { WarehouseId = value; }
        }

        /// <summary>
        /// The other name of SupplierId.
        /// </summary>
        [IgnoreDataMember]
        public long? ID_Supplier
        {
            get { return SupplierId; }
            set { SupplierId = value; }
        }

        /// <summary>
        /// The numeration series the documents' codes come from; null does not filter.
        /// </summary>
        public long? NumerationID { get; set; }

        /// <summary>
        /// The other name of NumerationID.
        /// </summary>
        [IgnoreDataMember]
        public long? ID_Numeration
        {
            get { return NumerationID; }
            set { NumerationID = value; }
        }

        /// <summary>
        /// The warehouse picked in the list's filter.
        /// </summary>
        public WarehouseModel Warehouse { get; set; }

        /// <summary>
        /// The customer picked in the list's filter.
        /// </summary>
        public CustomerModel Customer { get; set; }

        /// <summary>
        /// The numeration series picked in the list's filter.
        /// </summary>
        public NumerationsModel Numeration { get; set; }

        /// <summary>
        /// The order number (the code) the documents carry; null or empty does not filter.
        /// </summary>
        public string OrderNumber { get; set; }

        /// <summary>
        /// Only the reverted documents (true) or only the others (false).
        /// </summary>
        public bool? Reverted { get; set; }

        /// <summary>
        /// The server adds the list's totals to the answer.
        /// </summary>
        public bool IncludeSummary { get; set; }

        #region Accounting checks

        /// <summary>
        /// Only the documents already checked.
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        /// Only the standard documents.
        /// </summary>
        public bool StandardDocument { get; set; }

        /// <summary>
        /// Only the income documents.
        /// </summary>
        public bool IncomeDocument { get; set; }

        /// <summary>
        /// The balance check: 0 only the documents that pass it, 1 only those that fail it, -1 does not filter.
        /// </summary>
        public int CheckEquilibrium { get; set; } = -1;

        /// <summary>
        /// The fiscal-year check: 0 pass, 1 fail, -1 does not filter.
        /// </summary>
        public int CheckFiscalYear { get; set; } = -1;

        /// <summary>
        /// The ignored-balance check: 0 pass, 1 fail, -1 does not filter.
        /// </summary>
        public int CheckIgnoredBalanced { get; set; } = -1;

        /// <summary>
        /// The ignored-period check: 0 pass, 1 fail, -1 does not filter.
        /// </summary>
        public int CheckIgnoredPeriod { get; set; } = -1;

        #endregion Accounting checks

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
