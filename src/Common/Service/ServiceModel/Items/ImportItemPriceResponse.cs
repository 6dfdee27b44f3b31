/*
 * Reply to ImportItemPriceRequest, built on ResponseModel and adding no members.
 */
using Common.Service.ServiceHelper;

namespace Common.Service.ServiceModel.Items
{
    public class ImportItemPriceResponse : ResponseModel
    {
    }
}
