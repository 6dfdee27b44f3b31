using System;
using System.Runtime.Serialization;
using Common.Model;
using Common.Service.ServiceHelper;

namespace Common.Service.ServiceModel
{
    public class AddOrUpdateItemResponse : ResponseModel
    {
        /// <summary>
        /// The item as stored, with its ID.
        /// </summary>
        public ItemModel ItemModel { get; set; }

        /// <summary>
        /// Why the call failed, when it failed on the client's side.
        /// </summary>
        [IgnoreDataMember]
        public Exception Ex { get; set; }
    }
}
