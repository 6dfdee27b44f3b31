/*
 * Answer to a balances delete; it declares nothing beyond ResponseBase.
 */
namespace Common.Service.ServiceModel.Balances
{
    public class DeleteBalancesResponse : ResponseBase
    {
    }
}
