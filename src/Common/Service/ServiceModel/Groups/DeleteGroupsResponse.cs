/*
 * Adds no fields, so deleting groups replies with ResponseBase alone.
 */
namespace Common.Service.ServiceModel.Groups
{
    public class DeleteGroupsResponse : ResponseBase
    {
    }
}
