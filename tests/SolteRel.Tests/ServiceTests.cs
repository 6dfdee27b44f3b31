/*
 * Runs Service over a ClientManagerService connected to a local server that answers none of its
 * page requests. Reads and saves should come back null, and deletes and assignments false. Calls
 * whose callers skip the null check should come back empty or failed. xUnit builds a fresh
 * instance for each test, so each test starts its own server on a free port. Dispose then
 * disconnects the client before stopping that server.
 */
using System;
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using NerpServer;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// Service against the stand-in server, which answers no request of the pages: every call
    /// must come back as the value its callers test for.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly StandInServer _server;
        private readonly ClientManagerService _client;
        private readonly Service _service;

        public ServiceTests()
        {
            _server = StandInServer.Start(ClientManagerServiceTests.freePort());
            _client = new ClientManagerService("user", "secret", $"127.0.0.1:{_server.Port}", 45);
            // The connection is asserted here, so a failed connect shows at once instead of hiding
            // behind the null results the tests expect anyway.
            Assert.True(_client.Connect().GetAwaiter().GetResult());
            _service = new Service(_client);
        }

        public void Dispose()
        {
            _client.Disconnect();
            _server.Stop();
        }

        [Fact]
        public void UnansweredReads_ReturnNull()
        {
            Assert.Null(_service.GetVats(new VatFilter()));
            Assert.Null(_service.GetWarehouses(new WarehouseFilter()));
            Assert.Null(_service.GetUsers(new UsersFilter()));
            Assert.Null(_service.GetTicketsTypes(new TicketsTypeFilter()));
            // The cash barrier call gives back an object whose list is null, so the list is
            // checked rather than the answer itself.
            Assert.Null(_service.GetCashBarriers(new CashBarrierFilter { All = true }).CashBarrierModels);
        }

        [Fact]
        public void UnansweredDeletesAndAssignments_ReturnFalse()
        {
            Assert.False(_service.DeleteVats(new[] { new VatModel { ID = 1 } }));
            Assert.False(_service.DeleteWarehouse(new[] { new WarehouseModel { ID = 1 } }));
            Assert.False(_service.DeleteUsers(new[] { new UserModel { ID = 1 } }));
            Assert.False(_service.DeleteTicketsTypes(new[] { new TicketsTypeModel { ID = 1 } }));
            Assert.False(_service.AssignServerSlave(EntityType.VATS, new long[] { 1 }, new long[] { 2 }));
        }

        [Fact]
        public void UnansweredSaves_ReturnNull()
        {
            Assert.Null(_service.AddOrUpdateVat(new VatModel { VatCode = "22", VatValue = 0.22 }));
            Assert.Null(_service.AddOrUpdateWarehouse(new WarehouseModel { Warehouse = "Main" }));
            Assert.Null(_service.AddOrUpdate(new UserModel { Username = "anna" }));
            Assert.Null(_service.AddOrUpdateTicketsType(new TicketsTypeModel { Code = "T1" }));
        }

        /// <summary>
        /// These callers read the answer without a null check: the slave list is concatenated, the
        /// variants are grouped, and the export's Result and Ex are read.
        /// </summary>
        [Fact]
        public void UnansweredCallsReadWithoutANullCheck_ComeBackEmptyOrFailed()
        {
            Assert.Empty(_service.GetServerSlaves(new ServerSlaveFilter { All = true }));
            // The check goes through ItemVariants, so the answer object must exist even when the
            // server gives nothing.
            Assert.Empty(_service.GetItemVariantStocks(1, true, null).ItemVariants);

            var export = _service.GetItemForExportDevice(DeviceImportType.CeDi);
            Assert.False(export.Result);
            Assert.NotNull(export.Ex);
        }

        [Fact]
        public void Provider_UnansweredCountAndPage_GiveNoRows()
        {
            int filterReads = 0;
            // The filter factory counts its calls, which shows whether the provider asks for a
            // filter on each fetch.
            var provider = new VatsProvider(_service, () => { filterReads++; return new VatFilter(); });

            Assert.Equal(0, provider.FetchCount());
            Assert.Null(provider.FetchRange(0, 100));
            // One read for FetchCount and one for FetchRange make two.
            Assert.Equal(2, filterReads);
        }
    }
}
