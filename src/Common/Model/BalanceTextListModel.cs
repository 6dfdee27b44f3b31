namespace Common.Model
{
    /// <summary>
    /// One text list of a scale (ingredients, notes) that the PLUs refer to by TextListID.
    /// </summary>
    public class BalanceTextListModel : Models
    {
        public string TextListDescription { get; set; }

        public int TextListID { get; set; }

        public string TextList { get; set; }
    }
}
