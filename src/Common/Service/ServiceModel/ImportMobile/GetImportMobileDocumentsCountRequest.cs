using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ImportMobile
{
    /// <summary>
    /// Asks how many documents imported from the mobile devices match the filter (its page is not applied).
    /// </summary>
    public class GetImportMobileDocumentsCountRequest : IReturn<GetImportMobileDocumentsCountResponse>
    {
        public GetImportMobileDocumentsCountRequest(ImportModelFilter filter)
        {
            Filter = filter;
        }

        public ImportModelFilter Filter { get; set; }
    }
}
