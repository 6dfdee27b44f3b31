namespace Common.Enum
{
    /// <summary>
    /// How the server exchanges data with a scale.
    /// </summary>
    public enum TypeOperation
    {
        None = 0
    }
}
