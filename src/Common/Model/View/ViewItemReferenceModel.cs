using Common.Enum;

namespace Common.Model.View
{
    /// <summary>
    /// An item reference (a code that points at an item) as the lists show it.
    /// </summary>
    public class ViewItemReferenceModel : Models
    {
        public long? ItemId { get; set; }

        public ItemsType ItemType { get; set; }
    }
}
