using Common.Model.View;

namespace Common.Service.ServiceModel.Documents
{
    public class GetStatisticsResponse : ResponseBase
    {
        /// <summary>
        /// The rows, of the statistic's own type.
        /// </summary>
        public StatisticsModel[] Models { get; set; }
    }
}
