namespace Common.Model
{
    /// <summary>
    /// A variant (for example "size") with the values it offers (its lines).
    /// </summary>
    public class ItemVariantModel : Models
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public ItemVariantLineModel[] ItemVariantLines { get; set; } = new ItemVariantLineModel[0];
    }
}
