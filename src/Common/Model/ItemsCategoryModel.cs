using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// An item or menu category: a main category, or a sub-category under MainCategory.
    /// </summary>
    public class ItemsCategoryModel : Models
    {
        public string Category { get; set; }

        public string Description { get; set; }

        public CategoryType CategoryType { get; set; }

        public bool IsSubCategory { get; set; }

        /// <summary>
        /// The ID of the main category above a sub-category; null for a main category.
        /// </summary>
        public long? MainCategory { get; set; }

        /// <summary>
        /// The categories under this one, as the server nests them.
        /// </summary>
        public ItemsCategoryModel[] SubCategories { get; set; }

        /// <summary>
        /// The key that an import file uses for the category.
        /// </summary>
        public string ImportAlias { get; set; }

        /// <summary>
        /// The import key of the main category above it, in an import file.
        /// </summary>
        public string ImportAliasMainCat { get; set; }

        /// <summary>
        /// The colour as a hex string; null for none.
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// The picture (the bytes of an image file); null for none.
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// The kitchen printer of a menu category; null for none.
        /// </summary>
        public long? PrinterId { get; set; }

        public bool SkipKitchenPrint { get; set; }

        /// <summary>
        /// Half and half allowed: null inherits the parent category's choice.
        /// </summary>
        public bool? AllowHalf { get; set; }

        /// <summary>
        /// The restaurant format group: null inherits from the parent, 0 uses no formats.
        /// </summary>
        public long? FormatGroupId { get; set; }
    }
}
