/*
 * Empty answer to clearing the send-variations archive up to a date.
 */
namespace Common.Service.ServiceModel.CashBarrier
{
    public class DeleteSendVariationsArchiveResponse : ResponseBase
    {
    }
}
