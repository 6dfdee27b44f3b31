using StandardHelper.Helper;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// The IBAN check of the customer and supplier wizards: the check digits must leave 1 when the
    /// rearranged number is divided by 97.
    /// </summary>
    public class CustomersTests
    {
        [Fact]
        public void ValidateBankAccount_TakesARightIbanAndRefusesAWrongCheckDigit()
        {
            Assert.True(BusinessHelper.ValidateBankAccount("IT60 X054 2811 1010 0000 0123 456"));
            Assert.False(BusinessHelper.ValidateBankAccount("IT61X0542811101000000123456"));
        }
    }
}
