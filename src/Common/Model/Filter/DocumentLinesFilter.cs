namespace Common.Model.Filter
{
    /// <summary>
    /// Selects the lines of one document (the inherited ID picks one line of it).
    /// </summary>
    public class DocumentLinesFilter : GenericFilter
    {
        public DocumentLinesFilter(long documentId, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            DocumentId = documentId;
        }

        public long DocumentId { get; set; }
    }
}
