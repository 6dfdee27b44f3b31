using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ImportBuffer
{
    /// <summary>
    /// Asks for the rows of the import buffer that match the filter.
    /// </summary>
    public class GetImportedBuffersRequest : IReturn<GetImportedBuffersResponse>
    {
        public GetImportedBuffersRequest(ImportModelFilter filter)
        {
            Filter = filter;
        }

        public ImportModelFilter Filter { get; set; }
    }
}
