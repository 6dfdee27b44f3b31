using System;

namespace Common.Enum
{
    /// <summary>
    /// Marks a kind of document line: whether it moves an item (its quantity counts in the stock
    /// and the totals of items), and the kinds of document it may stand in (none: every kind).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UDocLineTypesAtt : Attribute
    {
        public UDocLineTypesAtt(bool isItemsType, params DocumentType[] documentTypes)
        {
            IsItemsType = isItemsType;
            DocumentTypes = documentTypes ?? new DocumentType[0];
        }

        public bool IsItemsType { get; }

        public DocumentType[] DocumentTypes { get; }
    }
}
