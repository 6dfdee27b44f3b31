/*
 * Answer to GetRestaurantTablesRequest, holding the matching tables, paged as its filter says.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantTablesResponse : ResponseBase
    {
        public RestaurantTableModel[] RestaurantTables { get; set; }
    }
}
