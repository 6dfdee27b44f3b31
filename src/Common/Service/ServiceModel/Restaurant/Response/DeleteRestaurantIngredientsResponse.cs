/*
 * Reply to a deletion of ingredients; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantIngredientsResponse : ResponseBase
    {
    }
}
