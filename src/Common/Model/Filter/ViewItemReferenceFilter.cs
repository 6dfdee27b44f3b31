namespace Common.Model.Filter
{
    /// <summary>
    /// Which item references (the codes a supplier gives the items) of one supplier a picker asks
    /// for; a null or empty criterion does not filter.
    /// </summary>
    public class ViewItemReferenceFilter : GenericFilter
    {
        /// <param name="supplierId">The supplier whose references are asked for.</param>
        /// <param name="warehouseId">The warehouse whose stock the rows show; null for none.</param>
        public ViewItemReferenceFilter(long supplierId, long? warehouseId, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            SupplierId = supplierId;
            WarehouseId = warehouseId;
        }

        public long SupplierId { get; set; }

        public long? WarehouseId { get; set; }

        /// <summary>
        /// The scale (PLU) code.
        /// </summary>
        public int? Plu { get; set; }

        public string Description { get; set; }

        public string ItemCode { get; set; }

        public string Reference { get; set; }

        public string Barcode { get; set; }
    }
}
