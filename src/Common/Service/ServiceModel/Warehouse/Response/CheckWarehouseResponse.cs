namespace Common.Service.ServiceModel.Warehouse.Response
{
    /// <summary>
    /// Result is true when the warehouse may be stored.
    /// </summary>
    public class CheckWarehouseResponse : ResponseBase
    {
    }
}
