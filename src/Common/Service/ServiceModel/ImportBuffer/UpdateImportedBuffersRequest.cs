using Common.Model.Imports;
using ServiceStack;

namespace Common.Service.ServiceModel.ImportBuffer
{
    /// <summary>
    /// Stores the edited rows of the import buffer.
    /// </summary>
    public class UpdateImportedBuffersRequest : IReturn<UpdateImportedBuffersResponse>
    {
        public UpdateImportedBuffersRequest(ImportModel[] importModels)
        {
            ImportModels = importModels;
        }

        public ImportModel[] ImportModels { get; set; }
    }
}
