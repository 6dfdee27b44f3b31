namespace Common.Model
{
    public class AccountingLeadgerEntryModel : Models
    {
    }
}
