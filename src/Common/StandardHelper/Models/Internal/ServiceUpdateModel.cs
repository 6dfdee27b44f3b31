using StandardHelper.Enum;

namespace StandardHelper.Models.Internal
{
    /// <summary>
    /// What the client writes at start for the update checker (as JSON): where it is installed,
    /// which program it is and its version.
    /// </summary>
    public class ServiceUpdateModel
    {
        public string Directory { get; set; }

        public NerpAppType NerpAppType { get; set; }

        public int Version { get; set; }
    }
}
