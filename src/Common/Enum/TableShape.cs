namespace Common.Enum
{
    /// <summary>
    /// The outline of a restaurant table or of a shape decoration on the hall plan. Ellipse is the
    /// name the service page uses for Circular.
    /// </summary>
    public enum TableShape
    {
        Angular = 0,
        Circular = 1,

        Ellipse = Circular
    }
}
