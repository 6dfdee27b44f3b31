namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// The looks of the framework's text blocks that the pages name by their place: Title heads a
    /// card, Left_Small is a caption left of a value. They are keys of TextBlockDictionary.
    /// </summary>
    public static class TextBlockCust
    {
        public const TextBlockDictionary Left_Small = TextBlockDictionary.Left_Small;

        public const TextBlockDictionary Title = TextBlockDictionary.Title;
    }
}
