/*
 * Reply to a deletion of table devices; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantTableDevicesResponse : ResponseBase
    {
    }
}
