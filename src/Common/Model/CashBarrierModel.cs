namespace Common.Model
{
    public class CashBarrierModel : Models
    {
        public string CashName { get; set; }
    }
}
