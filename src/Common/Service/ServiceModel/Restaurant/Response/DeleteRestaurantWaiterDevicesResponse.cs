/*
 * Reply to a deletion of waiter devices; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantWaiterDevicesResponse : ResponseBase
    {
    }
}
