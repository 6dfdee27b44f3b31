namespace Common.Enum
{
    /// <summary>
    /// How an ingredient draws on its stock item: as raw material or as an ingredient.
    /// </summary>
    public enum MaterialType
    {
        Raw,
        Ingredient,
    }
}
