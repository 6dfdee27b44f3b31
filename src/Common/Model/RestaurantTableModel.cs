using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A table of a restaurant hall and its place on the hall plan. The Default* values are the
    /// layout the hall goes back to when it is reset; the service state (hidden, temporary, merged
    /// into another table, open order) belongs to the current service.
    /// </summary>
    public class RestaurantTableModel : Models
    {
        public long HallId { get; set; }

        public string Table { get; set; }

        public string Description { get; set; }

        public string Info { get; set; }

        public int Seats { get; set; }

        public TableShape Shape { get; set; }

        public bool Enabled { get; set; }

        public double PosX { get; set; }

        public double PosY { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Degrees, in [0, 360).
        /// </summary>
        public double Rotation { get; set; }

        /// <summary>
        /// Null draws the default size.
        /// </summary>
        public double? FontSize { get; set; }

        public bool FontBold { get; set; }

        /// <summary>
        /// Colours as text that ColorConverter reads (#RRGGBB); null draws the default colour.
        /// </summary>
        public string FontColor { get; set; }

        public string FillColor { get; set; }

        public string BorderColor { get; set; }

        public double DefaultPosX { get; set; }

        public double DefaultPosY { get; set; }

        public double DefaultWidth { get; set; }

        public double DefaultHeight { get; set; }

        public double DefaultRotation { get; set; }

        public int DefaultSeats { get; set; }

        public TableShape DefaultShape { get; set; }

        public bool HiddenForService { get; set; }

        /// <summary>
        /// A table added for this service only, or made by merging tables.
        /// </summary>
        public bool IsTemporary { get; set; }

        public long? MergedIntoTableId { get; set; }

        public long? OpenOrderId { get; set; }
    }
}
