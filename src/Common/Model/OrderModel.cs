namespace Common.Model
{
    public class OrderModel : Models
    {
    }
}
