namespace Common.Enum
{
    /// <summary>
    /// The format of the files that the handheld devices import and export.
    /// </summary>
    public enum DeviceImportType
    {
        CeDi,
        Producta,
        RTSoft_Barcode,
    }
}
