using Common.Model;
using Common.Model.View;
using Common.Service.ServiceModel.Items;

namespace Client.Services
{
    public partial class Service
    {
        #region ViewItems

        /// <summary>
        /// The view of the item with this ID, code or barcode; null when none matches or the
        /// call fails.
        /// </summary>
        public ViewItemModel GetViewItem(long? id, string itemCode = "", string barcode = "", long? priceGroupId = null)
        {
            return post(new GetViewItemRequest(id, itemCode, barcode, priceGroupId))?.ViewItemModel;
        }

        /// <summary>
        /// The supplier's reference of the item with this supplier code, item code or barcode;
        /// null when the supplier has none or the call fails.
        /// </summary>
        public ViewItemReferenceModel GetViewItemReference(long supplierId, long warehouseId, string reference = null, string itemCode = null, string barcode = null, long? priceGroupId = null)
        {
            return post(new GetViewItemReferenceRequest(supplierId, warehouseId, reference, itemCode, barcode, priceGroupId))?.ViewItemReferenceModel;
        }

        /// <summary>
        /// Stores the supplier's reference; when the call fails the answer has Result false and
        /// no reference.
        /// </summary>
        public AddSuppReferenceResponse AddSuppReference(SupplierReferenceModel supplierReference)
        {
            return post(new AddSuppReferenceRequest(supplierReference)) ?? new AddSuppReferenceResponse();
        }

        #endregion ViewItems
    }
}
