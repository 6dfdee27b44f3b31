/*
 * Reply to a deletion of hall decorations; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantHallDecorationsResponse : ResponseBase
    {
    }
}
