using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Stores a scale PLU read from the PLU import file.
    /// </summary>
    public class ImportItemPluRequest : IReturn<ImportItemPluResponse>
    {
        public ImportItemPluRequest(PluImportModel plu)
        {
            Plu = plu;
        }

        public PluImportModel Plu { get; set; }
    }
}
