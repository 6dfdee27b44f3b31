using Common.Enum;
using StandardHelper.Enum;

namespace Common.GlobalProperties
{
    /// <summary>
    /// The client's own settings, read from and saved to the client's settings database.
    /// </summary>
    public class ConfigurationSetup
    {
        private static readonly ConfigurationSetup _instance = new ConfigurationSetup();

        public static ConfigurationSetup Instance()
        {
            return _instance;
        }

        public int StepSend { get; set; }
        public string DeviceImportCommandPath { get; set; }
        public string DeviceImportFilePath { get; set; }
        public DeviceImportType DeviceImportType { get; set; }
        public int ComunicationPort { get; set; }
        public string DefaultLanguage { get; set; }
        public string DeviceExportCommandPath { get; set; }
        public string DeviceExportFilePath { get; set; }
        public long CashBarrierId { get; set; }
        public CashRtModel CashRtModel { get; set; }
        public string CashRtIp { get; set; }
        public int CashRtPort { get; set; }
        public bool CashRtWithCashDrawer { get; set; }
        public bool PosEnabled { get; set; }
        public PosType PosType { get; set; }
        public string PosIp { get; set; }
        public int PosPort { get; set; }
        public string PosIdTerminal { get; set; }
        public string PosIdCash { get; set; }
        public bool PosExternalTicket { get; set; }
        public int PosTimeout { get; set; }
        public bool PrintOrderRecapOnSplit { get; set; }

        /// <summary>
        /// The animation the pages show while they load (the bytes of an image file); the art is
        /// missing, so it is the blank placeholder.
        /// </summary>
        public byte[] DefaultLoadBitmap => global::NerpLabels._Labels.BlankImage.Png;
    }
}
