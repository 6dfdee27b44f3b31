using System.Runtime.Serialization;
using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Selects customer invoices, as the customer invoices list asks for them.
    /// </summary>
    public class Documents_CustInvoiceFilter : DocumentsFilter
    {
        public Documents_CustInvoiceFilter() : base(false, Enum.DocumentType.CustInvoice)
        {
        }

        /// <summary>
        /// The other name of Warehouse.
        /// </summary>
        [IgnoreDataMember]
        public WarehouseModel WarehouseLocal
        {
            get { return Warehouse; }
            set { Warehouse = value; }
        }

        /// <summary>
        /// The other name of Customer.
        /// </summary>
        [IgnoreDataMember]
        public CustomerModel CustomerLocal
        {
            get { return Customer; }
            set { Customer = value; }
        }

        /// <summary>
        /// The other name of Numeration.
        /// </summary>
        [IgnoreDataMember]
        public NumerationsModel NumerationsModel
        {
            get { return Numeration; }
            set { Numeration = value; }
        }
    }
}
