using System;
using Common.Enum;
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks for the rows of a till sales statistic over a period (a null date leaves that side open).
    /// </summary>
    public class GetStatisticsRequest : IReturn<GetStatisticsResponse>
    {
        public GetStatisticsRequest(StatisticType type, DateTime? from, DateTime? to, StatisticsFilter filter)
        {
            Type = type;
            From = from;
            To = to;
            Filter = filter;
        }

        public StatisticType Type { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        public StatisticsFilter Filter { get; set; }
    }
}
