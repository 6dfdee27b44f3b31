using Common.Model;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// The discount text of the packing slip lines: its terms are applied one after the other to
    /// the base price, a percentage on what is left, an amount as it is, a negative term raises it.
    /// </summary>
    public class DocumentWizardsTests
    {
        [Fact]
        public void ApplyedDiscount_AppliesTheTermsInTurnToTheBasePrice()
        {
            DocumentLinesModel line = new DocumentLinesModel { BaseUnitPrice = 100, DiscountApplyed = "10%+5%+2" };
            line.ApplyedDiscount();
            Assert.Equal(83.5, line.UnitPrice, 6);

            line.DiscountApplyed = "10%+-2";
            line.ApplyedDiscount();
            Assert.Equal(92, line.UnitPrice, 6);
        }
    }
}
