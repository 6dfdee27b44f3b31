using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A till: its name and kind, where it is, the warehouse it sells from, its code on the
    /// server and the state of its last exchange.
    /// </summary>
    public class CashBarrierModel : Models
    {
        public string CashName { get; set; }

        public CashType CashType { get; set; }

        /// <summary>
        /// The till's kind as the list shows it.
        /// </summary>
        public string _CashTypeLocal
        {
            get { return CashType.ToString(); }
        }

        public string Address { get; set; }

        public string Description { get; set; }

        public string SerialNo { get; set; }

        public long? WarehouseId { get; set; }

        /// <summary>
        /// WarehouseId for the combo box that edits it; 0 is no warehouse.
        /// </summary>
        public long _WarehouseId
        {
            get { return WarehouseId.GetValueOrDefault(); }
            set { WarehouseId = value == 0 ? (long?)null : value; }
        }

        /// <summary>
        /// The warehouse's name, as the server sends it for the list.
        /// </summary>
        public string _WarehouseName { get; set; }

        /// <summary>
        /// The till's number on the server.
        /// </summary>
        public int? CashCode { get; set; }

        public bool Enabled { get; set; }

        public State State { get; set; }
    }
}
