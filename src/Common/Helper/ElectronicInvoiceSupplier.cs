namespace Common.Helper
{
    /// <summary>
    /// The seller of an electronic invoice (CedentePrestatore).
    /// </summary>
    public class ElectronicInvoiceSupplier
    {
        /// <summary>
        /// The company name, or first and last name of a person.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The country of the VAT number (IdPaese), e.g. "IT".
        /// </summary>
        public string VatCountry { get; set; }

        public string VatNumber { get; set; }

        public string FiscalCode { get; set; }

        /// <summary>
        /// Street and house number.
        /// </summary>
        public string Address { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Country { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }
    }
}
