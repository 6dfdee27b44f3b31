/*
 * Reply to a deletion of restaurant halls; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantHallsResponse : ResponseBase
    {
    }
}
