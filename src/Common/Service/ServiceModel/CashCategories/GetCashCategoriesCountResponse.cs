/*
 * Answer to GetCashCategoriesCountRequest; Count is the number of matching records, with no page
 * applied.
 */
namespace Common.Service.ServiceModel.CashCategories
{
    public class GetCashCategoriesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
