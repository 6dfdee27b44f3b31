/*
 * Answer to ResetRestaurantHallLayoutRequest; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class ResetRestaurantHallLayoutResponse : ResponseBase
    {
    }
}
