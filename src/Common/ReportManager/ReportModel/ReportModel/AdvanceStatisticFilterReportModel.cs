/*
 * Turns an advanced statistic's filter, and the names the caller looked up, into plain text for
 * the report's parameters. Dates use the current culture's short date pattern, lists are joined
 * with a comma and a space, and a null input becomes an empty string so no field holds null.
 * Header then joins the kind, the period and, when one is given, the compare period in brackets.
 */
using System.Collections.Generic;
using System.Linq;
using StandardHelper.Models.Filter;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// What an advanced statistic's report was asked for, printed at its top: the kind, the
    /// periods, the price group, the warehouses, customers, suppliers and grouping elements, and
    /// the header line made of them.
    /// </summary>
    public class AdvanceStatisticFilterReportModel
    {
        public AdvanceStatisticFilterReportModel(AdvancedStatisticsFilter filter, string[] warehouses, string[] customers, string[] suppliers, string priceGroup, string groupingElements)
        {
            Type = filter.Type.ToString();
            From = filter.From.ToString("d");
            To = filter.To.ToString("d");
            // A missing compare date becomes "", which later keeps the compare period out of
            // Header.
            FromCompare = filter.FromCompare?.ToString("d") ?? "";
            ToCompare = filter.ToCompare?.ToString("d") ?? "";
            Grouping = filter.Grouping.ToString();
            TemporaryGrouping = filter.TemporaryGrouping.ToString();
            PriceGroup = priceGroup ?? "";
            Warehouses = string.Join(", ", warehouses ?? new string[0]);
            Customers = string.Join(", ", customers ?? new string[0]);
            Suppliers = string.Join(", ", suppliers ?? new string[0]);
            GroupingElements = groupingElements ?? "";

            // For example "Sell 01/03/2026 - 31/03/2026 (01/03/2025 - 31/03/2025)".
            List<string> header = new List<string> { Type, From + " - " + To };
            // Both ends are needed: FromCompare "01/03/2025" with ToCompare "" leaves the brackets
            // out, giving "Sell 01/03/2026 - 31/03/2026".
            if (FromCompare != "" && ToCompare != "")
                header.Add("(" + FromCompare + " - " + ToCompare + ")");
            // Drops an empty Type so the header does not start with a space. The period part
            // always holds " - ", so it is never dropped.
            Header = string.Join(" ", header.Where(w => w != ""));
        }

        public string Header { get; set; }

        public string Type { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        public string FromCompare { get; set; }

        public string ToCompare { get; set; }

        public string Grouping { get; set; }

        public string TemporaryGrouping { get; set; }

        public string PriceGroup { get; set; }

        public string Warehouses { get; set; }

        public string Customers { get; set; }

        public string Suppliers { get; set; }

        public string GroupingElements { get; set; }
    }
}
