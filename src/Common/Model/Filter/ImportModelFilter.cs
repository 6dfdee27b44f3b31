using System;
using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Selects rows of the import buffer of one import type. A null criterion does not filter.
    /// </summary>
    public class ImportModelFilter : GenericFilter
    {
        public ImportModelFilter(ImportType importType, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            ImportType = importType;
        }

        public ImportType ImportType { get; set; }

        /// <summary>
        /// Rows in any of these states.
        /// </summary>
        public ImportState[] ImportState { get; set; }

        /// <summary>
        /// Rows imported from this date on.
        /// </summary>
        public DateTime? FromImport { get; set; }

        /// <summary>
        /// Rows imported up to this date.
        /// </summary>
        public DateTime? ToImport { get; set; }

        public string Barcode { get; set; }

        public string Description { get; set; }

        public string ItemCode { get; set; }

        /// <summary>
        /// The rows of the imported document with this number.
        /// </summary>
        public string DocumentCode { get; set; }

        public DateTime? DateDoc { get; set; }

        public string PromoCode { get; set; }

        public PromoType? PromoType { get; set; }

        /// <summary>
        /// Item rows of any of these departments (their DepartmentID).
        /// </summary>
        public int[] Departments { get; set; }

        public ImportItemType? ImportItemType { get; set; }
    }
}
