/*
 * Carries how many imported mobile documents match the filter, with paging left out.
 */
namespace Common.Service.ServiceModel.ImportMobile
{
    public class GetImportMobileDocumentsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
