using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Which customers a list asks for; a null or empty criterion does not filter.
    /// </summary>
    public class CustomersFilter : GenericFilter
    {
        /// <param name="customer">Part of the customer's name; empty does not filter.</param>
        /// <param name="id">Only the customer with this key; null does not filter.</param>
        public CustomersFilter(string customer = "", long? id = null, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            Customer = customer;
            ID = id;
        }

        public string Customer { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string Province { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public JuridicalEntity? JuridicalEntity { get; set; }

        /// <summary>
        /// True asks for every customer, whatever the other criteria.
        /// </summary>
        public bool All { get; set; }
    }
}
