namespace Common.Model
{
    /// <summary>
    /// Another place of a customer or a supplier (a delivery address), besides its main address.
    /// </summary>
    public class OtherLocationModel : Models
    {
        /// <summary>
        /// The place's name, as the pickers show it.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// The customer the place belongs to (0 for a customer not stored yet).
        /// </summary>
        public long? CustID { get; set; }

        /// <summary>
        /// The supplier the place belongs to (0 for a supplier not stored yet).
        /// </summary>
        public long? SuppID { get; set; }

        /// <summary>
        /// The nation's code ("IT"...).
        /// </summary>
        public string Country { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string Address { get; set; }

        public string PostalCode { get; set; }
    }
}
