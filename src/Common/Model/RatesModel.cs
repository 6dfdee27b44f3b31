namespace Common.Model
{
    public class RatesModel : Models
    {
    }
}
