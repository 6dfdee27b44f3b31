/*
 * Reply to a deletion of kitchen devices; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantKitchenDevicesResponse : ResponseBase
    {
    }
}
