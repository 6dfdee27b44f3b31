namespace Common.Service.ServiceModel.Documents
{
    public class CanDeleteDocumentResponse : DocumentResponseBase
    {
        /// <summary>
        /// True when the document may NOT be deleted (the till sale wizard binds its buttons to it).
        /// </summary>
        public bool ResultReverse => !Result;
    }
}
