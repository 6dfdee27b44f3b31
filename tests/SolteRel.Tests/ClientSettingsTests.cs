/*
 * ClientSettings reads ClientSetting.db from the current directory, fills ConfigurationSetup and
 * copies some values into the cash settings of GlobalPropertyCash. The tests cover a new database,
 * a save then re-read, and an older table that gains columns.
 */
using System;
using System.IO;
using Common;
using Common.GlobalProperties;
using SolteRel;
using StandardHelper.Enum;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// ClientSettings keeps its database in the working folder, so these tests run one at a time
    /// in a new temporary folder each.
    /// </summary>
    [Collection("WorkingFolder")]
    public class ClientSettingsTests : IDisposable
    {
        /// <summary>
        /// Captured when the test is constructed, so Dispose can put back the process-wide current
        /// directory.
        /// </summary>
        private readonly string _previousFolder = Environment.CurrentDirectory;
        private readonly string _folder = Directory.CreateTempSubdirectory("clientsettings").FullName;

        public ClientSettingsTests()
        {
            Environment.CurrentDirectory = _folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previousFolder;
            // Pooled SQLite connections can keep the database file open, so the pools are cleared
            // before the folder is deleted.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void NewDatabaseGetsTheDefaultRowWithTheLaterColumnsDefaults()
        {
            // The fresh folder has no database, so this call creates one with a default row. The
            // POS timeout reaches the cash settings as the text 180.
            ClientSettings.CheckAndReadClientSetting();

            ConfigurationSetup setting = ConfigurationSetup.Instance();
            Assert.Equal(250, setting.StepSend);
            Assert.Equal("it-IT", setting.DefaultLanguage);
            Assert.Equal("*.cmd", setting.DeviceExportCommandPath);
            Assert.Equal(180, setting.PosTimeout);
            Assert.False(setting.PosEnabled);
            Assert.Equal("180", GlobalPropertyCash.Instance().CashSettings[CashSetting.POSTIMEOUT]);
        }

        [Fact]
        public void SavedSettingsAreReadBackAndReachTheCashSettings()
        {
            ClientSettings.CheckAndReadClientSetting();
            ConfigurationSetup setting = ConfigurationSetup.Instance();
            setting.CashBarrierId = 7;
            setting.PosEnabled = true;
            // A text holding a quote and semicolons must come back exactly as it was saved.
            setting.PosIp = "10.0.0.5'; DROP TABLE Setting; --";
            setting.PosTimeout = 60;
            ClientSettings.SaveClientSetting();

            // These values are cleared in memory, so the asserts below can only pass if they are
            // read back from the file.
            setting.CashBarrierId = 0;
            setting.PosIp = null;
            ClientSettings.CheckAndReadClientSetting();

            Assert.Equal(7, setting.CashBarrierId);
            Assert.Equal("10.0.0.5'; DROP TABLE Setting; --", setting.PosIp);
            // CashBarrierId becomes the cash ID, and PosEnabled true is stored in the cash
            // settings as 1.
            Assert.Equal(7, GlobalPropertyCash.Instance().CashID);
            Assert.Equal("1", GlobalPropertyCash.Instance().CashSettings[CashSetting.POSENABLED]);
            Assert.Equal("60", GlobalPropertyCash.Instance().CashSettings[CashSetting.POSTIMEOUT]);
        }

        [Fact]
        public void AnOlderDatabaseGainsTheMissingColumns()
        {
            SqlLiteHelper sqlLite = new SqlLiteHelper("ClientSetting.db");
            // A Setting table with only seven columns and a row of ID 0. Reading it must add the
            // missing columns with their defaults while keeping stored values such as StepSend 99.
            sqlLite.ExecuteNonQuery("CREATE TABLE Setting (ID INTEGER PRIMARY KEY, StepSend INTEGER NOT NULL, DeviceImportCommandPath TEXT NOT NULL, " +
                "DeviceImportFilePath TEXT NOT NULL, DeviceImportType INTEGER NOT NULL, ComunicationPort INTEGER NOT NULL, DefaultLanguage TEXT NOT NULL);");
            sqlLite.ExecuteNonQuery("INSERT INTO Setting VALUES (0, 99, 'a.cmd', 'a.txt', 1, 12001, 'en-GB');");

            ClientSettings.CheckAndReadClientSetting();

            ConfigurationSetup setting = ConfigurationSetup.Instance();
            Assert.Equal(99, setting.StepSend);
            Assert.Equal("*.txt", setting.DeviceExportFilePath);
            Assert.Equal(180, setting.PosTimeout);
        }
    }
}
