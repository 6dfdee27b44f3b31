/*
 * Flattens one item lot into a row of plain properties that the lots and expirations report binds
 * to. Each value is copied once, in the constructor.
 */
using System;
using Common.Model;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// One line of the lots and expirations report: a lot of an item with its expiry and
    /// quantities.
    /// </summary>
    public class LotsAndExpirationsReportModel
    {
        /// <summary>
        /// The lot must not be null, because its members are read without ?. checks. Supplier and
        /// Warehouse come from the lot's local name fields, Lot comes from Lots, and DateRecived
        /// comes from DataRecived.
        /// </summary>
        public LotsAndExpirationsReportModel(ItemLotsAndExpirationModel lot)
        {
            ItemCode = lot.ItemCode;
            ItemDescription = lot.ItemDescription;
            Supplier = lot._supplierNameLocal;
            Warehouse = lot._warehouseNameLocal;
            Lot = lot.Lots;
            Expiration = lot.Expiration;
            Quantity = lot.Quantity;
            QuantityRemains = lot.QuantityRemains;
            DateRecived = lot.DataRecived;
            Closed = lot.Closed;
        }

        public string ItemCode { get; set; }

        public string ItemDescription { get; set; }

        public string Supplier { get; set; }

        public string Warehouse { get; set; }

        public string Lot { get; set; }

        public DateTime? Expiration { get; set; }

        public double Quantity { get; set; }

        public double QuantityRemains { get; set; }

        public DateTime? DateRecived { get; set; }

        public bool Closed { get; set; }
    }
}
