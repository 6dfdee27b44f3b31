/*
 * Reply to GetItemLotsAndExpirationsRequest, holding the matching lots, or one page of them when
 * paged.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Items
{
    public class GetItemLotsAndExpirationsResponse : ResponseBase
    {
        public ItemLotsAndExpirationModel[] LotsAndExpirationModels { get; set; }
    }
}
