/*
 * Reply to UpdateLotAndExpRequest, adding no members to ResponseBase.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Items
{
    public class UpdateLotAndExpResponse : ResponseBase
    {
    }
}
