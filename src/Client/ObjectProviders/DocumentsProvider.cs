using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The documents that match the page's filter, whatever form of filter the list builds.
    /// </summary>
    public class DocumentsProvider : ServiceProvider<DocumentsModel, GenericFilter>
    {
        public DocumentsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetDocumentsCount, f => service.GetDocuments(f).DocumentsModels)
        {
        }
    }
}
