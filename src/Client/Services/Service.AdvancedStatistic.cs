using Common.Service.ServiceModel.AdvancedStatistic;
using StandardHelper.Models.Filter;

namespace Client.Services
{
    public partial class Service
    {
        #region AdvancedStatistic

        /// <summary>
        /// The rows of the advanced statistic the filter describes, or null when the call fails.
        /// </summary>
        public GetAdvanceStatisticResponse GetAdvanceStatistic(AdvancedStatisticsFilter filter)
        {
            return post(new GetAdvanceStatisticRequest(filter));
        }

        #endregion AdvancedStatistic
    }
}
