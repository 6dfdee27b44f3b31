/*
 * Reply to GetNextBalancePluRequest, giving the first PLU not yet taken on the scale.
 */
namespace Common.Service.ServiceModel.Items
{
    public class GetNextBalancePluResponse : ResponseBase
    {
        public int NextFreePlu { get; set; }
    }
}
