using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Merges the tables given into the temporary table given for this service.
    /// </summary>
    public class MergeRestaurantTablesRequest : IReturn<MergeRestaurantTablesResponse>
    {
        public MergeRestaurantTablesRequest(long[] tableIds, RestaurantTableModel mergedTable)
        {
            TableIds = tableIds;
            MergedTable = mergedTable;
        }

        public long[] TableIds { get; set; }

        public RestaurantTableModel MergedTable { get; set; }
    }
}
