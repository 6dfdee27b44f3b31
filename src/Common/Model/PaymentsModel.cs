namespace Common.Model
{
    public class PaymentsModel : Models
    {
    }
}
