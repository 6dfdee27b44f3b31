using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A wall, door or shape drawn on a hall plan, with its place, size and look.
    /// </summary>
    public class RestaurantHallDecorationModel : Models
    {
        public long HallId { get; set; }

        public RestaurantDecorationType Type { get; set; }

        /// <summary>
        /// Read only for the Shape type.
        /// </summary>
        public TableShape Shape { get; set; }

        public double PosX { get; set; }

        public double PosY { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Degrees, in [0, 360).
        /// </summary>
        public double Rotation { get; set; }

        public string Info { get; set; }

        public double? FontSize { get; set; }

        public bool FontBold { get; set; }

        public string FontColor { get; set; }

        public string FillColor { get; set; }

        public string BorderColor { get; set; }
    }
}
