using System.Collections.Generic;

namespace Client.Modules._AssistenteIa
{
    /// <summary>
    /// What the PDF report of an answer shows: its title, the question, the answer, the notes
    /// (sources and data read) and the pictures of its charts.
    /// </summary>
    public class ReportIa
    {
        public string Titolo { get; set; }

        public string Domanda { get; set; }

        public string Risposta { get; set; }

        public string Note { get; set; }

        public List<ImmagineIa> Grafici { get; set; }
    }
}
