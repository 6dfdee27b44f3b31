/*
 * Adds no fields, so the resend reply holds only what DocumentResponseBase holds.
 */
namespace Common.Service.ServiceModel.Documents
{
    public class ReSendSellToCediResponse : DocumentResponseBase
    {
    }
}
