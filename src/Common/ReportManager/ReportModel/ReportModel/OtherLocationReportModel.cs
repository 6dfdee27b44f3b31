/*
 * Copies a document's other destination into the flat properties that the document layouts print.
 */
using Common.Model;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// The other destination of a document's goods as the document layouts print it.
    /// </summary>
    public class OtherLocationReportModel
    {
        /// <summary>
        /// A null location is accepted: the ?. reads leave every property null, so the layout
        /// prints blank fields instead of failing.
        /// </summary>
        public OtherLocationReportModel(OtherLocationModel location)
        {
            Location = location?.Location;
            Address = location?.Address;
            PostalCode = location?.PostalCode;
            City = location?.City;
            Province = location?.Province;
            Country = location?.Country;
        }

        public string Location { get; set; }

        public string Address { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Country { get; set; }
    }
}
