using System.Linq;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Request;
using Common.Service.ServiceModel.Restaurant.Response;

namespace Client.Services
{
    public partial class Service
    {
        #region RestaurantWaiterDevices

        /// <summary>
        /// The waiter devices that match the filter (one page of them when the filter carries one);
        /// empty when the call fails.
        /// </summary>
        public RestaurantWaiterDeviceModel[] GetRestaurantWaiterDevices(RestaurantWaiterDevicesFilter filter)
        {
            return post(new GetRestaurantWaiterDevicesRequest(filter))?.RestaurantWaiterDevices ?? new RestaurantWaiterDeviceModel[0];
        }

        /// <summary>
        /// How many waiter devices match the filter; 0 when the call fails.
        /// </summary>
        public int GetRestaurantWaiterDevicesCount(RestaurantWaiterDevicesFilter filter)
        {
            return post(new GetRestaurantWaiterDevicesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The record with this key, or null when there is none or the call fails.
        /// </summary>
        public RestaurantWaiterDeviceModel GetRestaurantWaiterDevice(long id)
        {
            return GetRestaurantWaiterDevices(new RestaurantWaiterDevicesFilter(null, id, false, false)).FirstOrDefault();
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantWaiterDevices(params RestaurantWaiterDeviceModel[] restaurantWaiterDevices)
        {
            return post(new DeleteRestaurantWaiterDevicesRequest(restaurantWaiterDevices)) != null;
        }

        /// <summary>
        /// Stores the record. The server's answer holds it as stored; a refusal of the server
        /// comes back as the server sent it, and a failed call as an answer with Result false
        /// and the reason in Ex.
        /// </summary>
        public AddOrUpdateRestaurantWaiterDeviceResponse AddOrUpdateRestaurantWaiterDevice(RestaurantWaiterDeviceModel restaurantWaiterDevice)
        {
            return postWithReason(new AddOrUpdateRestaurantWaiterDeviceRequest(restaurantWaiterDevice), ex => new AddOrUpdateRestaurantWaiterDeviceResponse { Ex = ex });
        }

        #endregion RestaurantWaiterDevices

        #region RestaurantKitchenDevices

        /// <summary>
        /// The kitchen devices that match the filter (one page of them when the filter carries one);
        /// empty when the call fails.
        /// </summary>
        public RestaurantKitchenDeviceModel[] GetRestaurantKitchenDevices(RestaurantKitchenDevicesFilter filter)
        {
            return post(new GetRestaurantKitchenDevicesRequest(filter))?.RestaurantKitchenDevices ?? new RestaurantKitchenDeviceModel[0];
        }

        /// <summary>
        /// How many kitchen devices match the filter; 0 when the call fails.
        /// </summary>
        public int GetRestaurantKitchenDevicesCount(RestaurantKitchenDevicesFilter filter)
        {
            return post(new GetRestaurantKitchenDevicesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The record with this key, or null when there is none or the call fails.
        /// </summary>
        public RestaurantKitchenDeviceModel GetRestaurantKitchenDevice(long id)
        {
            return GetRestaurantKitchenDevices(new RestaurantKitchenDevicesFilter { ID = id }).FirstOrDefault();
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantKitchenDevices(RestaurantKitchenDeviceModel[] restaurantKitchenDevices)
        {
            return post(new DeleteRestaurantKitchenDevicesRequest(restaurantKitchenDevices)) != null;
        }

        /// <summary>
        /// Stores the record. The server's answer holds it as stored; a refusal of the server
        /// comes back as the server sent it, and a failed call as an answer with Result false
        /// and the reason in Ex.
        /// </summary>
        public AddOrUpdateRestaurantKitchenDeviceResponse AddOrUpdateRestaurantKitchenDevice(RestaurantKitchenDeviceModel restaurantKitchenDevice)
        {
            return postWithReason(new AddOrUpdateRestaurantKitchenDeviceRequest(restaurantKitchenDevice), ex => new AddOrUpdateRestaurantKitchenDeviceResponse { Ex = ex });
        }

        #endregion RestaurantKitchenDevices

        #region RestaurantTableDevices

        /// <summary>
        /// The table devices that match the filter (one page of them when the filter carries one);
        /// empty when the call fails.
        /// </summary>
        public RestaurantTableDeviceModel[] GetRestaurantTableDevices(RestaurantTableDevicesFilter filter)
        {
            return post(new GetRestaurantTableDevicesRequest(filter))?.RestaurantTableDevices ?? new RestaurantTableDeviceModel[0];
        }

        /// <summary>
        /// How many table devices match the filter; 0 when the call fails.
        /// </summary>
        public int GetRestaurantTableDevicesCount(RestaurantTableDevicesFilter filter)
        {
            return post(new GetRestaurantTableDevicesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The record with this key, or null when there is none or the call fails.
        /// </summary>
        public RestaurantTableDeviceModel GetRestaurantTableDevice(long id)
        {
            return GetRestaurantTableDevices(new RestaurantTableDevicesFilter(null, id, false, false)).FirstOrDefault();
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantTableDevices(RestaurantTableDeviceModel[] restaurantTableDevices)
        {
            return post(new DeleteRestaurantTableDevicesRequest(restaurantTableDevices)) != null;
        }

        /// <summary>
        /// Stores the record. The server's answer holds it as stored; a refusal of the server
        /// comes back as the server sent it, and a failed call as an answer with Result false
        /// and the reason in Ex.
        /// </summary>
        public AddOrUpdateRestaurantTableDeviceResponse AddOrUpdateRestaurantTableDevice(RestaurantTableDeviceModel restaurantTableDevice)
        {
            return postWithReason(new AddOrUpdateRestaurantTableDeviceRequest(restaurantTableDevice), ex => new AddOrUpdateRestaurantTableDeviceResponse { Ex = ex });
        }

        #endregion RestaurantTableDevices

        #region RestaurantTotemDevices

        /// <summary>
        /// The totem devices that match the filter (one page of them when the filter carries one);
        /// empty when the call fails.
        /// </summary>
        public RestaurantTotemDeviceModel[] GetRestaurantTotemDevices(RestaurantTotemDevicesFilter filter)
        {
            return post(new GetRestaurantTotemDevicesRequest(filter))?.RestaurantTotemDevices ?? new RestaurantTotemDeviceModel[0];
        }

        /// <summary>
        /// How many totem devices match the filter; 0 when the call fails.
        /// </summary>
        public int GetRestaurantTotemDevicesCount(RestaurantTotemDevicesFilter filter)
        {
            return post(new GetRestaurantTotemDevicesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The record with this key, or null when there is none or the call fails.
        /// </summary>
        public RestaurantTotemDeviceModel GetRestaurantTotemDevice(long id)
        {
            return GetRestaurantTotemDevices(new RestaurantTotemDevicesFilter(null, id, false, false)).FirstOrDefault();
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantTotemDevices(RestaurantTotemDeviceModel[] restaurantTotemDevices)
        {
            return post(new DeleteRestaurantTotemDevicesRequest(restaurantTotemDevices)) != null;
        }

        /// <summary>
        /// Stores the record. The server's answer holds it as stored; a refusal of the server
        /// comes back as the server sent it, and a failed call as an answer with Result false
        /// and the reason in Ex.
        /// </summary>
        public AddOrUpdateRestaurantTotemDeviceResponse AddOrUpdateRestaurantTotemDevice(RestaurantTotemDeviceModel restaurantTotemDevice)
        {
            return postWithReason(new AddOrUpdateRestaurantTotemDeviceRequest(restaurantTotemDevice), ex => new AddOrUpdateRestaurantTotemDeviceResponse { Ex = ex });
        }

        #endregion RestaurantTotemDevices
    }
}
