using System;
using System.Runtime.Serialization;

namespace Common.Service.ServiceModel.Items
{
    public class GetItemForExportDeviceResponse : ResponseBase
    {
        /// <summary>
        /// The file's contents, written as they are.
        /// </summary>
        public byte[] Contents { get; set; }

        /// <summary>
        /// Why the client got no file. Set on the client side only, never sent.
        /// </summary>
        [IgnoreDataMember]
        public Exception Ex { get; set; }
    }
}
