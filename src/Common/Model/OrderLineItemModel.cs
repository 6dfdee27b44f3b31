namespace Common.Model
{
    public class OrderLineItemModel : Models
    {
    }
}
