using Common.Model;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// A numeration gives the code of the number last taken: its prefix, the counter and its
    /// suffix; the item, group and document wizards write that code into their record.
    /// </summary>
    public class NumerationsTests
    {
        [Fact]
        public void GetNumerationCode_PutsTheCounterBetweenPrefixAndSuffix()
        {
            NumerationsModel numeration = new NumerationsModel { Prefix = "ART", CurrValue = 125, Suffix = "/26" };

            Assert.Equal("ART125/26", numeration.GetNumerationCode());
        }
    }
}
