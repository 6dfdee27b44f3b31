/*
 * Reply to a deletion of totem devices; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantTotemDevicesResponse : ResponseBase
    {
    }
}
