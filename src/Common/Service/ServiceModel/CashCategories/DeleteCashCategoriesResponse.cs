/*
 * Empty answer to a cash category delete, adding nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.CashCategories
{
    public class DeleteCashCategoriesResponse : ResponseBase
    {
    }
}
