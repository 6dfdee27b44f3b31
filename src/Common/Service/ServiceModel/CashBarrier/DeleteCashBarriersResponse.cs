/*
 * Empty answer to a till delete; it declares no members beyond ResponseBase.
 */
namespace Common.Service.ServiceModel.CashBarrier
{
    public class DeleteCashBarriersResponse : ResponseBase
    {
    }
}
