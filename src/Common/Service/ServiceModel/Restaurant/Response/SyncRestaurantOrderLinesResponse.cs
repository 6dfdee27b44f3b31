using Common.Model;
using System;
using System.Runtime.Serialization;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class SyncRestaurantOrderLinesResponse : ResponseBase
    {
        /// <summary>
        /// The order as stored, with the IDs the server gave the new lines.
        /// </summary>
        public DocumentsModel DocumentModel { get; set; }

        /// <summary>
        /// Why the server refused some of the lines, one text per line.
        /// </summary>
        public string[] Rejected { get; set; }

        /// <summary>
        /// Why the request was not carried out. Set on the client side only, never sent.
        /// </summary>
        [IgnoreDataMember]
        public Exception Ex { get; set; }
    }
}
