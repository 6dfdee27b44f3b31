using StandardHelper.Models.Filter;
using ServiceStack.Text;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// A scheduled report keeps its filters as JSON in SerializedDetail: the wizard writes them
    /// with ServiceStack.Text and reads them back to restore the choices when it opens again.
    /// </summary>
    public class ScheduledExecutionTests
    {
        [Fact]
        public void SerializedDetail_GivesBackTheFiltersThatWereSaved()
        {
            AdvancedStatisticsFilter saved = new AdvancedStatisticsFilter
            {
                Type = AdvancedStatisticsType.Buy,
                Grouping = AdvancedStatisticsGrouping.DepartmentElements,
                GroupingIDs = new long[] { 3, 7 },
                TemporaryGrouping = AdvancedStatisticsTemporaryGrouping.Year,
                LevelStock = AdvancedStatisticsLevelStock.Total,
                PriceGroupID = 2,
                WarehouseIDs = new long[] { 1 },
                SupplierID = new long[] { 42 },
                ItemsCode = "A1,B2",
            };

            string serializedDetail = JsonSerializer.SerializeToString(saved);
            AdvancedStatisticsFilter read = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(serializedDetail);

            Assert.Equal(AdvancedStatisticsType.Buy, read.Type);
            Assert.Equal(AdvancedStatisticsGrouping.DepartmentElements, read.Grouping);
            Assert.Equal(new long[] { 3, 7 }, read.GroupingIDs);
            Assert.Equal(AdvancedStatisticsTemporaryGrouping.Year, read.TemporaryGrouping);
            Assert.Equal(AdvancedStatisticsLevelStock.Total, read.LevelStock);
            Assert.Equal(2, read.PriceGroupID);
            Assert.Equal(new long[] { 1 }, read.WarehouseIDs);
            Assert.Equal(new long[] { 42 }, read.SupplierID);
            Assert.Equal("A1,B2", read.ItemsCode);
        }

        [Fact]
        public void SerializedDetail_OfANewJob_GivesNoFilter()
        {
            // A new job has no detail yet: the wizard then keeps its defaults.
            Assert.Null(JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(null));
        }
    }
}
