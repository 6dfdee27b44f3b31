/*
 * Copies a customer's printed fields into the row the document layouts read for the customer
 * block.
 */
using Common.Model;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// The customer of a document as the document layouts print it.
    /// </summary>
    public class CustomersReportModel
    {
        /// <summary>
        /// The customer may be null. Every field then stays null and the layout gets an empty
        /// customer block instead of an exception, which lets documents without a customer print.
        /// </summary>
        public CustomersReportModel(CustomerModel customer)
        {
            Customer = customer?.Customer;
            VatNumber = customer?.VatNumber;
            FiscalCode = customer?.FiscalCode;
            Address = customer?.Address;
            PostalCode = customer?.PostalCode;
            City = customer?.City;
            Province = customer?.Province;
            Country = customer?.Country;
            Email = customer?.Email;
            Tel = customer?.Tel;
        }

        public string Customer { get; set; }

        public string VatNumber { get; set; }

        public string FiscalCode { get; set; }

        public string Address { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Country { get; set; }

        public string Email { get; set; }

        public string Tel { get; set; }
    }
}
