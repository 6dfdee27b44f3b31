namespace Common.Model
{
    /// <summary>
    /// An item as bought under one supplier reference: the item with that reference, whose code
    /// and prices the purchase promotions take.
    /// </summary>
    public class ItemReferenceModel : ItemModel
    {
        /// <summary>
        /// The supplier reference the item was asked for.
        /// </summary>
        public SupplierReferenceModel CurrSuppRef { get; set; }

        public long? _referenceId
        {
            get { return CurrSuppRef?.ID; }
        }

        public string _reference
        {
            get { return CurrSuppRef?.Reference; }
        }

        public double? _listPrice
        {
            get { return CurrSuppRef?.ListPrice; }
        }

        public double? _lastPrice
        {
            get { return CurrSuppRef?.LastPrice; }
        }

        public double? _avgPrice
        {
            get { return CurrSuppRef?.AvgPrice; }
        }
    }
}
