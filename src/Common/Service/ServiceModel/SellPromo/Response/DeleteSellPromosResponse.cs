/*
 * Answer to DeleteSellPromosRequest; it adds no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.SellPromo.Response
{
    public class DeleteSellPromosResponse : ResponseBase
    {
    }
}
