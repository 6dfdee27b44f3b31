/*
 * Empty answer to storing a PLU list; it declares no members beyond ResponseBase.
 */
namespace Common.Service.ServiceModel.Balances
{
    public class AddOrUpdatePluListResponse : ResponseBase
    {
    }
}
