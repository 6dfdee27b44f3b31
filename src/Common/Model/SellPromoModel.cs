namespace Common.Model
{
    public class SellPromoModel : Models
    {
    }
}
