/*
 * The answer to marking alerts as read; it adds nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Avvisi
{
    public class SegnaAvvisiLettiResponse : ResponseBase
    {
    }
}
