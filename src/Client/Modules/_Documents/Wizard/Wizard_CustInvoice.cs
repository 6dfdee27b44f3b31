using System.Drawing;
using Client.Services;
using Common.Enum;
using Common.Model;
using CR_ClientManagerService;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// The customer invoice, as the pages open it by this name. It is the customer document
    /// wizard (Wizard_CustPackingSlip) opened on a customer invoice; the document's kind comes
    /// with the model it is given, and its code with the customer invoices' own numbering series.
    /// </summary>
    public class Wizard_CustInvoice : Wizard_CustPackingSlip
    {
        public Wizard_CustInvoice(string name, DocumentsModel custInvoiceModel, string title, Bitmap logo, ClientManagerService client, Service service)
            : base(name, custInvoiceModel, title, logo, client, service)
        {
        }

        protected override NumerationType DocumentNumeration => NumerationType.CustInvoice;
    }
}
