/*
 * Turns the issuing company's data, kept in the server configuration, into the flat properties
 * that the document layouts print.
 */
using Common.Model;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// The company that issues the document (from the server configuration), as the document
    /// layouts print it.
    /// </summary>
    public class OwnerReportModel
    {
        /// <summary>
        /// A null configuration leaves every property null through the ?. reads, so the layout
        /// shows empty company fields. Otherwise each property takes the matching Society field,
        /// for example Name from SocietyName and VatCode from SocietyVatCode.
        /// </summary>
        public OwnerReportModel(ServerConfigModel serverConfig)
        {
            Name = serverConfig?.SocietyName;
            VatCode = serverConfig?.SocietyVatCode;
            Address = serverConfig?.SocietyAddress;
            AddressNo = serverConfig?.SocietyAddressNo;
            PostalCode = serverConfig?.SocietyPostalCode;
            City = serverConfig?.SocietyCity;
            Province = serverConfig?.SocietyProvince;
            Country = serverConfig?.SocietyCountry;
            Tel = serverConfig?.SocietyTel;
            Fax = serverConfig?.SocietyFax;
            Email = serverConfig?.SocietyEmail;
            IBAN = serverConfig?.SocietyIBAN;
        }

        public string Name { get; set; }

        public string VatCode { get; set; }

        public string Address { get; set; }

        public string AddressNo { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Country { get; set; }

        public string Tel { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// The IBAN is copied as text, with no check on its format.
        /// </summary>
        public string IBAN { get; set; }
    }
}
