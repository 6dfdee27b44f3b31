namespace Common.Model
{
    /// <summary>
    /// One member of a group: the element (an item for a product group) by key, code and
    /// description.
    /// </summary>
    public class GroupLinesModel : Models
    {
        /// <summary>
        /// The key of the element; 0 while the line points at no element.
        /// </summary>
        public long ElementID { get; set; }

        public string ElementCode { get; set; }

        public string ElementDescription { get; set; }
    }
}
