using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Suppliers;
using System;

namespace Client.Services
{
    public partial class Service
    {
        #region Suppliers

        /// <summary>
        /// Every supplier (the callers list them in a column).
        /// </summary>
        public SupplierModel[] GetSuppliers()
        {
            return GetSuppliers(new SuppliersFilter { All = true });
        }

        /// <summary>
        /// The suppliers that match the filter (one page of them when the filter carries one); an
        /// empty array when the call fails.
        /// </summary>
        public SupplierModel[] GetSuppliers(SuppliersFilter filter)
        {
            return post(new GetSuppliersRequest(filter))?.Suppliers ?? Array.Empty<SupplierModel>();
        }

        /// <summary>
        /// How many suppliers match the filter; 0 when the call fails.
        /// </summary>
        public int GetSuppliersCount(SuppliersFilter filter)
        {
            return post(new GetSuppliersCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteSuppliers(SupplierModel[] suppliers)
        {
            return post(new DeleteSuppliersRequest(suppliers)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public SupplierModel AddOrUpdateSupplier(SupplierModel supplier)
        {
            return post(new AddOrUpdateSupplierRequest(supplier))?.Supplier;
        }

        #endregion Suppliers
    }
}
