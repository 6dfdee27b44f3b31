using StandardHelper.Models.Statistics;

namespace Common.Service.ServiceModel.AdvancedStatistic
{
    public class GetAdvanceStatisticResponse : ResponseBase
    {
        /// <summary>
        /// The rows, of the statistic kind's own type.
        /// </summary>
        public AdvancedStatisticsModel[] AdvancedStatisticsModels { get; set; }
    }
}
