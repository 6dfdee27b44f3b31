using Common.Service.ServiceModel;

namespace Common.Service.ServiceHelper
{
    /// <summary>
    /// The answer of a write or delete call whose callers only read whether it was carried out
    /// (Result).
    /// </summary>
    public class ResponseModel : ResponseBase
    {
    }
}
