/*
 * Empty answer to re-importing one day's till sales.
 */
namespace Common.Service.ServiceModel.CashBarrier
{
    public class ReImportDailySellResponse : ResponseBase
    {
    }
}
