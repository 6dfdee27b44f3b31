using System;
using Common.Enum;
using Common.Service.ServiceHelper;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// What every answer about documents carries besides Result: the code and the values of the
    /// server's message when it refused or warned, and the error when it failed.
    /// </summary>
    public class DocumentResponseBase : ResponseModel
    {
        public MessageCode MessageCode { get; set; }

        public string[] MessageParams { get; set; }

        public Exception Ex { get; set; }
    }
}
