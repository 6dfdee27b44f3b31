using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The documents that match the page's filter.
    /// </summary>
    public class DocumentsProvider : ServiceProvider<DocumentsModel, DocumentsFilter>
    {
        public DocumentsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetDocumentsCount, f => service.GetDocuments(f).DocumentsModels)
        {
        }
    }
}
