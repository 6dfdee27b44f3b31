using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A scale: where it is, its make, the price group and warehouse it sells from, and the
    /// text lists it holds. The integer properties edit the enums through combo boxes, the
    /// string ones show them in the list.
    /// </summary>
    public class BalanceModel : Models
    {
        public string Balance { get; set; }

        public int BalanceGroup { get; set; }

        public string IpBalance { get; set; }

        public BalanceBrand BalanceBrand { get; set; }

        public int _BalanceBrandInt
        {
            get { return (int)BalanceBrand; }
            set { BalanceBrand = (BalanceBrand)value; }
        }

        public string _BalanceBrandString
        {
            get { return BalanceBrand.ToString(); }
        }

        public TypeOperation TypeOperation { get; set; }

        public int _TypeOperationInt
        {
            get { return (int)TypeOperation; }
            set { TypeOperation = (TypeOperation)value; }
        }

        public string _TypeOperationString
        {
            get { return TypeOperation.ToString(); }
        }

        public long PriceGroupId { get; set; }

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
        /// The layout of the barcodes the scale prints (see the mask's legend).
        /// </summary>
        public string Mask { get; set; }

        public string MaskOnBag { get; set; }

        public string PathBag { get; set; }

        /// <summary>
        /// The most PLUs the scale holds.
        /// </summary>
        public int PluMax { get; set; }

        public bool Active { get; set; }

        public bool SlaveBalance { get; set; }

        public bool EnabledAutoImport { get; set; }

        public State State { get; set; }

        public BalanceTextListModel[] BalanceTextListModels { get; set; } = new BalanceTextListModel[0];
    }
}
