using System;
using System.Runtime.Serialization;
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class AddOrUpdateRestaurantKitchenDeviceResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public RestaurantKitchenDeviceModel RestaurantKitchenDeviceModel { get; set; }

        /// <summary>
        /// Why the client could not get an answer. Set on the client side only, never sent.
        /// </summary>
        [IgnoreDataMember]
        public Exception Ex { get; set; }
    }
}
