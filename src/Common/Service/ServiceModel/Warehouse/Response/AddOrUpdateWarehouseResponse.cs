using Common.Model;

namespace Common.Service.ServiceModel.Warehouse.Response
{
    public class AddOrUpdateWarehouseResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public WarehouseModel Warehouse { get; set; }
    }
}
