/*
 * Answer to merging packing slips into invoices; it carries only Result and the message and error
 * fields of its base.
 */
namespace Common.Service.ServiceModel.Documents
{
    public class ConvertIntoInvoiceResponse : DocumentResponseBase
    {
    }
}
