/*
 * Adds no fields, so deleting buffer rows by ID replies with ResponseBase alone.
 */
namespace Common.Service.ServiceModel.ImportBuffer
{
    public class DeleteImportedBuffersResponse : ResponseBase
    {
    }
}
