using System;

namespace NerpLabels._Labels
{
    /// <summary>
    /// The client's art is missing: every image member of the label classes returns this one
    /// blank 16x16 PNG.
    /// </summary>
    internal static class BlankImage
    {
        internal static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR4nGNgGAWjYBSMAggAAAQQAAFVN1rQAAAAAElFTkSuQmCC");
    }
}
