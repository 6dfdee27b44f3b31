using System;
using System.Runtime.Serialization;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class CloseRestaurantOrderResponse : ResponseBase
    {
        /// <summary>
        /// Why the request was not carried out. Set on the client side only, never sent.
        /// </summary>
        [IgnoreDataMember]
        public Exception Ex { get; set; }
    }
}
