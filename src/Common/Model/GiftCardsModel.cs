namespace Common.Model
{
    public class GiftCardsModel : Models
    {
    }
}
