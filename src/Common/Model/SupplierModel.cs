using System;

namespace Common.Model
{
    /// <summary>
    /// A supplier: its company name and the payment type its documents take by default.
    /// </summary>
    public class SupplierModel : Models
    {
        /// <summary>
        /// The company name the lists and pickers show.
        /// </summary>
        public string Society { get; set; }

        /// <summary>
        /// The ID of the payment type new documents of this supplier start with; null when none.
        /// </summary>
        public long? DefaultPayment { get; set; }

        #region Registry (Wizard_Supplier)

        public string Referent { get; set; }

        public string VatNumber { get; set; }

        public string IBAN { get; set; }

        public string Bank { get; set; }

        /// <summary>
        /// The nation's code ("IT"...).
        /// </summary>
        public string Country { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string Address { get; set; }

        public string PostalCode { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public string Tel { get; set; }

        public string Cell { get; set; }

        public string WebSite { get; set; }

        /// <summary>
        /// The name the supplier's imported documents carry.
        /// </summary>
        public string ImportAlias { get; set; }

        /// <summary>
        /// True when the supplier's imported documents come in as packing slips.
        /// </summary>
        public bool ImportAsPackingSlip { get; set; }

        /// <summary>
        /// How long the supplier takes to deliver (at least one day).
        /// </summary>
        public TimeSpan LeadTime { get; set; }

        /// <summary>
        /// The weekdays the supplier delivers on, one bit each from Monday (1) to Sunday (64); null
        /// when none is set.
        /// </summary>
        public int? DeliveryDays { get; set; }

        /// <summary>
        /// The days of stock kept in reserve when ordering from the supplier (0 to 30).
        /// </summary>
        public int? SafetyDays { get; set; }

        /// <summary>
        /// The highest additional cost, as a percentage, the supplier's documents may carry.
        /// </summary>
        public double? AdditionaCostMaxPerc { get; set; }

        /// <summary>
        /// The balance of the supplier's account.
        /// </summary>
        public double ValueAccount { get; set; }

        /// <summary>
        /// True when the supplier's documents are billed on to another supplier.
        /// </summary>
        public bool Rebilling { get; set; }

        public string RebillingNo { get; set; }

        /// <summary>
        /// The supplier the documents are billed on to.
        /// </summary>
        public long? RebillingForId { get; set; }

        /// <summary>
        /// The supplier's other places.
        /// </summary>
        public OtherLocationModel[] OtherLocations { get; set; } = new OtherLocationModel[0];

        #endregion Registry (Wizard_Supplier)
    }
}
