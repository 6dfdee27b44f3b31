namespace Common.Enum
{
    /// <summary>
    /// What a decoration of the hall plan is. Plant and IconOrSignage are the names the service
    /// page uses for Door and Shape (same colours, and only IconOrSignage/Shape may be round).
    /// </summary>
    public enum RestaurantDecorationType
    {
        Wall = 0,
        Door = 1,
        Shape = 2,

        Plant = Door,
        IconOrSignage = Shape
    }
}
