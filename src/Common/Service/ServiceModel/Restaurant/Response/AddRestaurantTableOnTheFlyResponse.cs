using Common.Model;
using System;
using System.Runtime.Serialization;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class AddRestaurantTableOnTheFlyResponse : ResponseBase
    {
        /// <summary>
        /// True when the server created a hall for the table.
        /// </summary>
        public bool HallWasCreated { get; set; }

        /// <summary>
        /// The hall the table was added to.
        /// </summary>
        public RestaurantHallModel RestaurantHallModel { get; set; }

        /// <summary>
        /// Why the request was not carried out. Set on the client side only, never sent.
        /// </summary>
        [IgnoreDataMember]
        public Exception Ex { get; set; }
    }
}
