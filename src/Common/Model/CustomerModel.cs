using System;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A customer: its registry, tax and bank data, contacts, address and other delivery places,
    /// the price group and payment its documents start with, and its loyalty card.
    /// </summary>
    public class CustomerModel : Models
    {
        /// <summary>
        /// The customer's name, as the lists and pickers show it.
        /// </summary>
        public string Customer { get; set; }

        public JuridicalEntity? JuridicalEntity { get; set; }

        /// <summary>
        /// JuridicalEntity as the int value its combo box binds to.
        /// </summary>
        public int? _JuridicalEntityInt
        {
            get { return (int?)JuridicalEntity; }
            set { JuridicalEntity = (JuridicalEntity?)value; }
        }

        public string FiscalCode { get; set; }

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

        public string Pec { get; set; }

        /// <summary>
        /// The recipient code of the electronic invoices (seven zeros when none).
        /// </summary>
        public string CodeSdi { get; set; }

        public string Fax { get; set; }

        public string Tel { get; set; }

        public string Cell { get; set; }

        public string WebSite { get; set; }

        public DateTime? BirthDate { get; set; }

        public Genders? Gender { get; set; }

        /// <summary>
        /// The price group of the customer's documents.
        /// </summary>
        public PriceGroupsModel PriceGroup { get; set; }

        /// <summary>
        /// The name of the price group, as the grid shows it.
        /// </summary>
        public string _PriceGroupLocal
        {
            get { return PriceGroup?.PriceGroup; }
        }

        /// <summary>
        /// The ID of the payment type the customer's documents start with; null when none.
        /// </summary>
        public long? DefaultPayment { get; set; }

        /// <summary>
        /// True when the customer buys at cost price.
        /// </summary>
        public bool PriceAtCost { get; set; }

        /// <summary>
        /// The balance of the customer's account.
        /// </summary>
        public double ValueAccount { get; set; }

        /// <summary>
        /// The other places the customer's goods are delivered to.
        /// </summary>
        public OtherLocationModel[] OtherLocations { get; set; } = new OtherLocationModel[0];

        /// <summary>
        /// The code printed on the customer's loyalty card.
        /// </summary>
        public string CodeToShow { get; set; }

        public BarcodeType? CodeType { get; set; }

        /// <summary>
        /// CodeType as the int value its combo box binds to.
        /// </summary>
        public int? _CodeTypeInt
        {
            get { return (int?)CodeType; }
            set { CodeType = (BarcodeType?)value; }
        }

        /// <summary>
        /// The customer's key in an outside system.
        /// </summary>
        public string ExternalID { get; set; }
    }
}
