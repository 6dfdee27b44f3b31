using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ImportBuffer
{
    /// <summary>
    /// Deletes the rows of the import buffer that match the filter (the rows of an imported
    /// document once a wizard has taken them in).
    /// </summary>
    public class DeleteImportedBuffersFromFilterRequest : IReturn<DeleteImportedBuffersFromFilterResponse>
    {
        public DeleteImportedBuffersFromFilterRequest(ImportModelFilter filter)
        {
            Filter = filter;
        }

        public ImportModelFilter Filter { get; set; }
    }
}
