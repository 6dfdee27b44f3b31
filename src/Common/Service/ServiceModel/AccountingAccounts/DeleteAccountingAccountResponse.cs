/*
 * The answer to an account delete; it adds nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.AccountingAccounts
{
    public class DeleteAccountingAccountResponse : ResponseBase
    {
    }
}
