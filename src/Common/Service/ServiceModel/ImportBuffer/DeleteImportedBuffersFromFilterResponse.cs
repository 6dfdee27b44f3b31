/*
 * Adds no fields, so deleting buffer rows by filter replies with ResponseBase alone.
 */
namespace Common.Service.ServiceModel.ImportBuffer
{
    public class DeleteImportedBuffersFromFilterResponse : ResponseBase
    {
    }
}
