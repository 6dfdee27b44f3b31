using Common.Model.Filter;
using Common.Model.Imports;
using ServiceStack;

namespace Common.Service.ServiceModel.ImportMobile
{
    /// <summary>
    /// Asks for the documents imported from the mobile devices with the filter's import type, one row per document, one page of them when the filter carries one.
    /// </summary>
    public class GetImportMobileDocumentsRequest : IReturn<GetImportMobileDocumentsResponse>
    {
        public GetImportMobileDocumentsRequest(ImportModelFilter filter)
        {
            Filter = filter;
        }

        public ImportModelFilter Filter { get; set; }
    }
}
