using System.Linq;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Request;

namespace Client.Services
{
    public partial class Service
    {
        #region RestaurantHalls

        /// <summary>
        /// The restaurant halls that match the filter (one page of them when the filter carries
        /// one), or null when the call fails.
        /// </summary>
        public RestaurantHallModel[] GetRestaurantHalls(RestaurantHallsFilter filter)
        {
            return post(new GetRestaurantHallsRequest(filter))?.RestaurantHalls;
        }

        /// <summary>
        /// How many restaurant halls match the filter; 0 when the call fails.
        /// </summary>
        public int GetRestaurantHallsCount(RestaurantHallsFilter filter)
        {
            return post(new GetRestaurantHallsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The hall with this ID as stored, or null when the call fails or there is none.
        /// </summary>
        public RestaurantHallModel GetRestaurantHall(long id)
        {
            return GetRestaurantHalls(new RestaurantHallsFilter(id: id))?.FirstOrDefault();
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantHalls(RestaurantHallModel[] restaurantHalls)
        {
            return post(new DeleteRestaurantHallsRequest(restaurantHalls)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public RestaurantHallModel AddOrUpdateRestaurantHall(RestaurantHallModel restaurantHall)
        {
            return post(new AddOrUpdateRestaurantHallRequest(restaurantHall))?.RestaurantHall;
        }

        #endregion RestaurantHalls

        #region RestaurantTables

        /// <summary>
        /// The restaurant tables that match the filter, or null when the call fails.
        /// </summary>
        public RestaurantTableModel[] GetRestaurantTables(RestaurantTablesFilter filter)
        {
            return post(new GetRestaurantTablesRequest(filter))?.RestaurantTables;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantTables(RestaurantTableModel[] restaurantTables)
        {
            return post(new DeleteRestaurantTablesRequest(restaurantTables)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public RestaurantTableModel AddOrUpdateRestaurantTable(RestaurantTableModel restaurantTable)
        {
            return post(new AddOrUpdateRestaurantTableRequest(restaurantTable))?.RestaurantTable;
        }

        #endregion RestaurantTables

        #region RestaurantHallDecorations

        /// <summary>
        /// The hall decorations that match the filter, or null when the call fails.
        /// </summary>
        public RestaurantHallDecorationModel[] GetRestaurantHallDecorations(RestaurantHallDecorationsFilter filter)
        {
            return post(new GetRestaurantHallDecorationsRequest(filter))?.RestaurantHallDecorations;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantHallDecorations(RestaurantHallDecorationModel[] restaurantHallDecorations)
        {
            return post(new DeleteRestaurantHallDecorationsRequest(restaurantHallDecorations)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public RestaurantHallDecorationModel AddOrUpdateRestaurantHallDecoration(RestaurantHallDecorationModel restaurantHallDecoration)
        {
            return post(new AddOrUpdateRestaurantHallDecorationRequest(restaurantHallDecoration))?.RestaurantHallDecoration;
        }

        #endregion RestaurantHallDecorations
    }
}
