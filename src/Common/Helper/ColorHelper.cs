using System.Collections.Generic;
using System.Linq;

namespace Common.Helper
{
    /// <summary>
    /// Colours as the records store them: a hex string.
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// The colour as "#RRGGBB"; the channels are given blue, green, red.
        /// </summary>
        public static string gexHexColor(byte b, byte g, byte r)
        {
            return $"#{r:X2}{g:X2}{b:X2}";
        }

        /// <summary>
        /// The known named colours, which a stored colour is matched against.
        /// </summary>
        public static List<System.Drawing.Color> ColorsListExtend
        {
            get
            {
                return System.Enum.GetValues(typeof(System.Drawing.KnownColor))
                    .Cast<System.Drawing.KnownColor>()
                    .Select(System.Drawing.Color.FromKnownColor)
                    .Where(w => !w.IsSystemColor)
                    .ToList();
            }
        }

        /// <summary>
        /// The colour a stored "#RRGGBB" string holds: the named colour of colors with the same
        /// red, green and blue when there is one, otherwise the colour itself. An empty string
        /// gives black.
        /// </summary>
        public static System.Drawing.Color getColorNameFromHexRgb(string hex, List<System.Drawing.Color> colors)
        {
            if (string.IsNullOrEmpty(hex))
                return System.Drawing.Color.Black;

            System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(hex);
            foreach (System.Drawing.Color named in colors ?? new List<System.Drawing.Color>())
            {
                if (named.R == color.R && named.G == color.G && named.B == color.B && named.A == 255)
                    return named;
            }
            return color;
        }
    }
}
