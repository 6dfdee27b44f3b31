/*
 * Checks UtilityModules.CanSave, CanAdd and CanDelete against the server type in the global token.
 * On an operator cash server each one forbids its own list of page types. On the other server
 * types tried here, the same types are allowed. Each test replaces the shared token through
 * loginTo, so the class joins the GlobalProperty collection and does not run alongside other tests
 * of that collection.
 */
using System;
using Common.Enum;
using Common.GlobalProperties;
using Common.Model;
using SolteRel.Utility;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// The rules match pages by their class's short name, so stand-ins named like the pages are
    /// used: the real pages are WPF types, which these tests may not load.
    /// </summary>
    [Collection("GlobalProperty")]
    public class UtilityModulesTests : IDisposable
    {
        private class Wizard_Vat { }
        private class VatConfig { }
        private class Wizard_TicketsType { }
        private class ClientSetting { }

        /// <summary>
        /// This is captured when xUnit builds the instance for a test and put back in Dispose, so
        /// one test's login does not carry into later tests.
        /// </summary>
        private readonly TokenModel _previousToken = GlobalProperty.Instance().Token;

        public void Dispose()
        {
            GlobalProperty.Instance().Token = _previousToken;
        }

        [Fact]
        public void CanSave_ForbidsTheListedWizardsOnAnOperatorCashServerOnly()
        {
            loginTo(ServerType.OperatorCash);
            Assert.False(UtilityModules.CanSave(typeof(Wizard_Vat)));
            Assert.True(UtilityModules.CanSave(typeof(VatConfig)));

            loginTo(ServerType.Master);
            Assert.True(UtilityModules.CanSave(typeof(Wizard_Vat)));
        }

        [Fact]
        public void CanAdd_ForbidsTheListedPagesOnAnOperatorCashServerOnly()
        {
            loginTo(ServerType.OperatorCash);
            Assert.False(UtilityModules.CanAdd(typeof(VatConfig)));
            Assert.False(UtilityModules.CanAdd(typeof(Wizard_TicketsType)));
            Assert.True(UtilityModules.CanAdd(typeof(ClientSetting)));

            loginTo(ServerType.Server);
            Assert.True(UtilityModules.CanAdd(typeof(VatConfig)));
        }

        [Fact]
        public void CanDelete_ForbidsTheListedPagesOnAnOperatorCashServerOnly()
        {
            loginTo(ServerType.OperatorCash);
            Assert.False(UtilityModules.CanDelete(typeof(VatConfig)));
            Assert.True(UtilityModules.CanDelete(typeof(Wizard_Vat)));

            loginTo(ServerType.Cash);
            Assert.True(UtilityModules.CanDelete(typeof(VatConfig)));
        }

        private static void loginTo(ServerType serverType)
        {
            // A new token replaces the previous one whole, with only ServerType set.
            GlobalProperty.Instance().Token = new TokenModel { ServerType = serverType };
        }
    }
}
