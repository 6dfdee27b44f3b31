/*
 * Answer to a daily closing; it declares nothing beyond ResponseBase.
 */
namespace Common.Service.ServiceModel.CashBarrier
{
    public class DailyClosingResponse : ResponseBase
    {
    }
}
