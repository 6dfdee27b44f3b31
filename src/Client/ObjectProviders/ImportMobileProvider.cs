using Client.Services;
using Common.Model.Filter;
using Common.Model.Imports;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The documents imported from the mobile devices that match the picker's filter.
    /// </summary>
    public class ImportMobileProvider : ServiceProvider<ImportDocumentModel, ImportModelFilter>
    {
        public ImportMobileProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetImportMobileDocumentsCount, service.GetImportMobileDocuments)
        {
        }
    }
}
