/*
 * Adds no fields, so deleting gift cards replies with ResponseBase alone.
 */
namespace Common.Service.ServiceModel.GiftCard
{
    public class DeleteGiftCardsResponse : ResponseBase
    {
    }
}
