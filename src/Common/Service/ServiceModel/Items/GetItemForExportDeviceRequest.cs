using Common.Enum;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the item file that a handheld device of the given type imports.
    /// </summary>
    public class GetItemForExportDeviceRequest : IReturn<GetItemForExportDeviceResponse>
    {
        public GetItemForExportDeviceRequest(DeviceImportType deviceType)
        {
            DeviceType = deviceType;
        }

        public DeviceImportType DeviceType { get; set; }
    }
}
