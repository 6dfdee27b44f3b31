/*
 * Answer to MergeRestaurantTablesRequest; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class MergeRestaurantTablesResponse : ResponseBase
    {
    }
}
