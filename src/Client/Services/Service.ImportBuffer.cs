using System;
using Common.Model.Filter;
using Common.Model.Imports;
using Common.Service.ServiceModel.ImportBuffer;

namespace Client.Services
{
    public partial class Service
    {
        #region ImportBuffer

        /// <summary>
        /// The rows of the import buffer that match the filter; empty when the call fails.
        /// </summary>
        public ImportModel[] GetImportedBuffers(ImportModelFilter filter)
        {
            return post(new GetImportedBuffersRequest(filter))?.ImportModels ?? Array.Empty<ImportModel>();
        }

        /// <summary>
        /// True when the server deleted the rows with these IDs.
        /// </summary>
        public bool DeleteImportedBuffers(long[] ids)
        {
            return post(new DeleteImportedBuffersRequest(ids)) != null;
        }

        /// <summary>
        /// True when the server deleted the rows that match the filter.
        /// </summary>
        public bool DeleteImportedBuffersFromFilter(ImportModelFilter filter)
        {
            return post(new DeleteImportedBuffersFromFilterRequest(filter)) != null;
        }

        /// <summary>
        /// True when the server stored the rows.
        /// </summary>
        public bool UpdateImportedBuffers(ImportModel[] importModels)
        {
            return post(new UpdateImportedBuffersRequest(importModels)) != null;
        }

        #endregion ImportBuffer
    }
}
