using Common.Model.Filter;
using Common.Model.Imports;
using Common.Service.ServiceModel.ImportMobile;

namespace Client.Services
{
    public partial class Service
    {
        #region ImportMobile

        /// <summary>
        /// The documents imported from the mobile devices that match the filter, one per
        /// document (one page of them when the filter carries one), or null when the call fails.
        /// </summary>
        public ImportDocumentModel[] GetImportMobileDocuments(ImportModelFilter filter)
        {
            return post(new GetImportMobileDocumentsRequest(filter))?.ImportDocuments;
        }

        /// <summary>
        /// How many imported documents match the filter; 0 when the call fails.
        /// </summary>
        public int GetImportMobileDocumentsCount(ImportModelFilter filter)
        {
            return post(new GetImportMobileDocumentsCountRequest(filter))?.Count ?? 0;
        }

        #endregion ImportMobile
    }
}
