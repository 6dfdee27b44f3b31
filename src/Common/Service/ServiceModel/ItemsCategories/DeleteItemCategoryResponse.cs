/*
 * Reply to DeleteItemCategoryRequest, adding no members to ResponseBase.
 */
namespace Common.Service.ServiceModel.ItemsCategories
{
    public class DeleteItemCategoryResponse : ResponseBase
    {
    }
}
