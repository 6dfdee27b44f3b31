using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Request;
using Common.Service.ServiceModel.Restaurant.Response;

namespace Client.Services
{
    public partial class Service
    {
        #region RestaurantFormats

        /// <summary>
        /// The restaurant formats that match the filter (one page of them when the filter carries one);
        /// empty when the call fails.
        /// </summary>
        public RestaurantFormatModel[] GetRestaurantFormats(RestaurantFormatsFilter filter)
        {
            return post(new GetRestaurantFormatsRequest(filter))?.RestaurantFormats ?? new RestaurantFormatModel[0];
        }

        /// <summary>
        /// How many restaurant formats match the filter; 0 when the call fails.
        /// </summary>
        public int GetRestaurantFormatsCount(RestaurantFormatsFilter filter)
        {
            return post(new GetRestaurantFormatsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantFormats(RestaurantFormatModel[] restaurantFormats)
        {
            return post(new DeleteRestaurantFormatsRequest(restaurantFormats)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public RestaurantFormatModel AddOrUpdateRestaurantFormat(RestaurantFormatModel restaurantFormat)
        {
            return post(new AddOrUpdateRestaurantFormatRequest(restaurantFormat))?.RestaurantFormat;
        }

        #endregion RestaurantFormats
    }
}
