/*
 * Reply to a deletion of printers; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class DeleteRestaurantPrintersResponse : ResponseBase
    {
    }
}
