using ServiceStack;
using StandardHelper.Models.Filter;

namespace Common.Service.ServiceModel.AdvancedStatistic
{
    /// <summary>
    /// The rows of the advanced statistic the filter describes.
    /// </summary>
    public class GetAdvanceStatisticRequest : IReturn<GetAdvanceStatisticResponse>
    {
        public GetAdvanceStatisticRequest(AdvancedStatisticsFilter filter)
        {
            Filter = filter;
        }

        public AdvancedStatisticsFilter Filter { get; set; }
    }
}
