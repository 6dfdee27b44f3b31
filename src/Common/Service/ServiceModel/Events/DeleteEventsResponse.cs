/*
 * Adds no fields, so deleting events replies with ResponseBase alone.
 */
namespace Common.Service.ServiceModel.Events
{
    public class DeleteEventsResponse : ResponseBase
    {
    }
}
