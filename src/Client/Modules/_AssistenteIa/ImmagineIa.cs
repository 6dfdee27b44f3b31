namespace Client.Modules._AssistenteIa
{
    /// <summary>
    /// A chart as shown on screen, taken as a JPEG picture for the PDF report, with its size in
    /// pixels.
    /// </summary>
    public class ImmagineIa
    {
        public byte[] Jpeg { get; set; }

        public int Larghezza { get; set; }

        public int Altezza { get; set; }
    }
}
