/*
 * Adds no fields, so storing edited buffer rows replies with ResponseBase alone.
 */
namespace Common.Service.ServiceModel.ImportBuffer
{
    public class UpdateImportedBuffersResponse : ResponseBase
    {
    }
}
