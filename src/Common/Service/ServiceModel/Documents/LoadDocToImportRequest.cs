using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the codes of the supplier documents the server has ready to import.
    /// </summary>
    public class LoadDocToImportRequest : IReturn<LoadDocToImportResponse>
    {
    }
}
