namespace Common.Model
{
    public class PaymentLineModel : Models
    {
    }
}
