using System.Linq;
using System.Reflection;
using Common.Enum;

namespace Common.Helper.Extention
{
    /// <summary>
    /// Reads the DocumentTypeAttribute of a document kind (whichever of its names carries it).
    /// </summary>
    public static class DocumentTypeExtender
    {
        public static DocumentTypeAttribute GetDocumentTypeAttribute(this DocumentType documentType)
        {
            return typeof(DocumentType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => (DocumentType)f.GetValue(null) == documentType)
                .Select(f => f.GetCustomAttribute<DocumentTypeAttribute>())
                .FirstOrDefault(a => a != null);
        }
    }
}
