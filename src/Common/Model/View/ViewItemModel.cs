using Common.Enum;

namespace Common.Model.View
{
    /// <summary>
    /// An item as the item lists show it.
    /// </summary>
    public class ViewItemModel : Models
    {
        public ItemsType ItemType { get; set; }
    }
}
