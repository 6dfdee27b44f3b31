/*
 * Reply to a deletion of restaurant tables; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantTablesResponse : ResponseBase
    {
    }
}
