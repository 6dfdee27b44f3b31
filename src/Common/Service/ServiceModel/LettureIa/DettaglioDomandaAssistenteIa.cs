using System;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// What an earlier answer showed besides its text, to draw it again: analyses, charts and files.
    /// </summary>
    public class DettaglioDomandaAssistenteIa
    {
        public Guid OperationId { get; set; }

        public AnalisiIaModel[] AnalisiFatte { get; set; }

        public GraficoIa[] Grafici { get; set; }

        public FileIa[] File { get; set; }
    }
}
