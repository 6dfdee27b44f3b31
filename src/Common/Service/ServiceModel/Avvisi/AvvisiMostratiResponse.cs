/*
 * The answer to the shown-alerts notice; it adds nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Avvisi
{
    public class AvvisiMostratiResponse : ResponseBase
    {
    }
}
