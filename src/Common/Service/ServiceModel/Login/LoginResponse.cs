using System;
using System.Runtime.Serialization;
using Common.Model;

namespace Common.Service.ServiceModel.Login
{
    public class LoginResponse
    {
        public bool Result { get; set; }

        public TokenModel Token { get; set; }

        /// <summary>
        /// The server's message number for a refused login; 0 when it sent none.
        /// </summary>
        public int MessageCode { get; set; }

        /// <summary>
        /// Why the client could not get an answer. Set on the client side only, never sent.
        /// </summary>
        [IgnoreDataMember]
        public Exception Ex { get; set; }
    }
}
