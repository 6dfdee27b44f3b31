/*
 * Copies a document's supplier into the flat properties that the document layouts print.
 */
using Common.Model;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// The supplier of a document as the document layouts print it.
    /// </summary>
    public class SuppliersReportModel
    {
        /// <summary>
        /// A null supplier is accepted: the ?. reads leave every property null, so the layout
        /// prints empty supplier fields. Otherwise each property mirrors the supplier field of the
        /// same name.
        /// </summary>
        public SuppliersReportModel(SupplierModel supplier)
        {
            Society = supplier?.Society;
            VatNumber = supplier?.VatNumber;
            Address = supplier?.Address;
            PostalCode = supplier?.PostalCode;
            City = supplier?.City;
            Province = supplier?.Province;
            Country = supplier?.Country;
            Email = supplier?.Email;
            Tel = supplier?.Tel;
        }

        public string Society { get; set; }

        public string VatNumber { get; set; }

        public string Address { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Country { get; set; }

        public string Email { get; set; }

        public string Tel { get; set; }
    }
}
