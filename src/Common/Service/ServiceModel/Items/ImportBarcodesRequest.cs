using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Stores a barcode read from the barcode import file.
    /// </summary>
    public class ImportBarcodesRequest : IReturn<ImportBarcodesResponse>
    {
        public ImportBarcodesRequest(BarcodeImportModel barcode)
        {
            Barcode = barcode;
        }

        public BarcodeImportModel Barcode { get; set; }
    }
}
