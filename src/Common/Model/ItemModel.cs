using Common.Enum;

namespace Common.Model
{
    public class ItemModel : Models
    {
        public ItemsType ItemsType { get; set; }
    }
}
