/*
 * The answer to an alert snooze; it adds nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Avvisi
{
    public class RimandaAvvisoResponse : ResponseBase
    {
    }
}
