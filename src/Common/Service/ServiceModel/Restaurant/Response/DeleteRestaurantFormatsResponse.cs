/*
 * Reply to a deletion of restaurant formats; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantFormatsResponse : ResponseBase
    {
    }
}
