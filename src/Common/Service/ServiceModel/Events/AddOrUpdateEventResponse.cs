/*
 * Adds no fields, so storing an event replies with ResponseBase alone.
 */
namespace Common.Service.ServiceModel.Events
{
    public class AddOrUpdateEventResponse : ResponseBase
    {
    }
}
