using System;
using System.Collections.Generic;

namespace Common.Helper
{
    /// <summary>
    /// A packing slip (DatiDDT) an electronic invoice refers to, with the numbers of the invoice
    /// lines it covers (none when the file does not say).
    /// </summary>
    public class ElectronicInvoiceDdt
    {
        public string Number { get; set; }

        public DateTime? Date { get; set; }

        public List<int> LineNumbers { get; } = new List<int>();
    }
}
