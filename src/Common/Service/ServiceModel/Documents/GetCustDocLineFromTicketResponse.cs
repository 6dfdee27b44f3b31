/*
 * Answer to GetCustDocLineFromTicketRequest: the ticket's lines, shaped as customer document
 * lines.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class GetCustDocLineFromTicketResponse : DocumentResponseBase
    {
        public DocumentLinesModel[] DocumentLinesModels { get; set; }
    }
}
