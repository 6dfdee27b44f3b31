/*
 * Reply to DeleteVatsRequest, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Vats
{
    public class DeleteVatsResponse : ResponseBase
    {
    }
}
