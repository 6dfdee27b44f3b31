/*
 * Keeps one settings row, ID 0, in a local SQLite database and copies it to and from the
 * ConfigurationSetup singleton. CheckAndReadClientSetting first brings the Setting table up to
 * date: it creates the table with a default row when it is absent and adds any missing column with
 * a default. It then reads row 0 into the singleton and copies the peripheral values into
 * GlobalPropertyCash. SaveClientSetting writes the singleton back to row 0 and repeats that copy,
 * so the cash settings dictionary matches what was last read or saved. Each method opens its own
 * SqlLiteHelper on the same database file name.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using StandardHelper.Enum;

namespace SolteRel
{
    public static class ClientSettings
    {
        private const string _clientDbName = "ClientSetting.db";
        private const string _settingTable = "Setting";

        public static void CheckAndReadClientSetting()
        {
            SqlLiteHelper sqlLite = new SqlLiteHelper(_clientDbName);
            // The schema update must run before the select so that every column read below exists;
            // on a table without, for example, "CashBarrierId", the DataRow indexer would throw
            // for that name.
            updateStruct();

            // Find(0) looks the row up by primary key value 0, the row that updateStruct inserts
            // and SaveClientSetting updates; if no row matches, Find returns null and the first
            // read below throws.
            System.Data.DataRow row = sqlLite.GetDataTable($"SELECT * FROM {_settingTable}").Rows.Find(0);

            ConfigurationSetup Setting = ConfigurationSetup.Instance();
            Setting.StepSend = row["StepSend"].ToInt();
            Setting.DeviceImportCommandPath = row["DeviceImportCommandPath"].ToString();
            Setting.DeviceImportFilePath = row["DeviceImportFilePath"].ToString();
            // Enums are stored as their integer value, so each is read as an int and then
            // converted to the enum type.
            Setting.DeviceImportType = row["DeviceImportType"].ToInt().ToEnum<Common.Enum.DeviceImportType>();
            Setting.ComunicationPort = row["ComunicationPort"].ToInt();
            Setting.DefaultLanguage = row["DefaultLanguage"].ToString();
            Setting.DeviceExportCommandPath = row["DeviceExportCommandPath"].ToString();
            Setting.DeviceExportFilePath = row["DeviceExportFilePath"].ToString();
            Setting.CashBarrierId = row["CashBarrierId"].ToLong();
            Setting.CashRtModel = row["CashRtModel"].ToInt().ToEnum<CashRtModel>();
            Setting.CashRtIp = row["CashRtIp"].ToString();
            Setting.CashRtPort = row["CashRtPort"].ToInt();
            // Flags are stored as INTEGER; only exactly 1 reads as true, so 0, 2 or any other
            // value reads as false.
            Setting.CashRtWithCashDrawer = row["CashRtWithCashDrawer"].ToInt() == 1;
            Setting.PosEnabled = row["PosEnabled"].ToInt() == 1;
            Setting.PosType = row["PosType"].ToInt().ToEnum<PosType>();
            Setting.PosIp = row["PosIp"].ToString();
            Setting.PosPort = row["PosPort"].ToInt();
            Setting.PosIdTerminal = row["PosIdTerminal"].ToString();
            Setting.PosIdCash = row["PosIdCash"].ToString();
            Setting.PosExternalTicket = row["PosExternalTicket"].ToInt() == 1;
            Setting.PosTimeout = row["PosTimeout"].ToInt();
            Setting.PrintOrderRecapOnSplit = row["PrintOrderRecapOnSplit"].ToInt() == 1;

            // This runs last because ApplyPeripheralsToCashSettings reads the values just assigned
            // to the singleton.
            ApplyPeripheralsToCashSettings();
        }

        /// <summary>
        /// Propaga i valori configurati dall'utente (ClientSetting) dentro
        /// GlobalPropertyCash.CashSettings e CashID.
        /// </summary>
        public static void ApplyPeripheralsToCashSettings()
        {
            ConfigurationSetup Setting = ConfigurationSetup.Instance();
            Dictionary<CashSetting, string> cash = GlobalPropertyCash.Instance().CashSettings;

            // Enum values become their integer text, for example a model with value 2 becomes "2",
            // the same form the Setting table uses.
            cash[CashSetting.RTMODEL] = ((int)Setting.CashRtModel).ToString();
            // A null string is stored as empty, so these keys never hold null; the indexer adds
            // the key if it is missing and otherwise overwrites it.
            cash[CashSetting.RTIP] = Setting.CashRtIp ?? "";
            cash[CashSetting.RTPORT] = Setting.CashRtPort.ToString();
            // Flags become "1" or "0", matching the INTEGER 1/0 convention of the database
            // columns.
            cash[CashSetting.RTWITHCASHDRAWER] = Setting.CashRtWithCashDrawer ? "1" : "0";

            cash[CashSetting.POSENABLED] = Setting.PosEnabled ? "1" : "0";
            cash[CashSetting.POSTYPE] = ((int)Setting.PosType).ToString();
            cash[CashSetting.POSIP] = Setting.PosIp ?? "";
            cash[CashSetting.POSPORT] = Setting.PosPort.ToString();
            cash[CashSetting.POSIDTERMINAL] = Setting.PosIdTerminal ?? "";
            cash[CashSetting.POSIDCASH] = Setting.PosIdCash ?? "";
            cash[CashSetting.POSEXTERNALTICKET] = Setting.PosExternalTicket ? "1" : "0";
            cash[CashSetting.POSTIMEOUT] = Setting.PosTimeout.ToString();

            // The configured CashBarrierId becomes the global CashID.
            GlobalPropertyCash.Instance().CashID = Setting.CashBarrierId;
        }

        public static void SaveClientSetting()
        {
            SqlLiteHelper sqlLite = new SqlLiteHelper(_clientDbName);
            ConfigurationSetup Setting = ConfigurationSetup.Instance();

            // Writes every singleton field to the row selected by "ID=0", turning enums into their
            // int and flags into 1/0 so CheckAndReadClientSetting reads them back unchanged. It
            // relies on all columns existing, which updateStruct ensures during
            // CheckAndReadClientSetting.
            sqlLite.Update(
                _settingTable,
                new Dictionary<string, string>
                {
                    ["StepSend"] = $"{Setting.StepSend}",
                    ["DeviceImportCommandPath"] = $"{Setting.DeviceImportCommandPath}",
                    ["DeviceImportFilePath"] = $"{Setting.DeviceImportFilePath}",
                    ["DeviceImportType"] = $"{(int)Setting.DeviceImportType}",
                    ["ComunicationPort"] = $"{Setting.ComunicationPort}",
                    ["DefaultLanguage"] = $"{Setting.DefaultLanguage}",
                    ["DeviceExportCommandPath"] = $"{Setting.DeviceExportCommandPath}",
                    ["DeviceExportFilePath"] = $"{Setting.DeviceExportFilePath}",
                    ["CashBarrierId"] = $"{Setting.CashBarrierId}",
                    ["CashRtModel"] = $"{(int)Setting.CashRtModel}",
                    ["CashRtIp"] = $"{Setting.CashRtIp}",
                    ["CashRtPort"] = $"{Setting.CashRtPort}",
                    ["CashRtWithCashDrawer"] = $"{(Setting.CashRtWithCashDrawer ? 1 : 0)}",
                    ["PosEnabled"] = $"{(Setting.PosEnabled ? 1 : 0)}",
                    ["PosType"] = $"{(int)Setting.PosType}",
                    ["PosIp"] = $"{Setting.PosIp}",
                    ["PosPort"] = $"{Setting.PosPort}",
                    ["PosIdTerminal"] = $"{Setting.PosIdTerminal}",
                    ["PosIdCash"] = $"{Setting.PosIdCash}",
                    ["PosExternalTicket"] = $"{(Setting.PosExternalTicket ? 1 : 0)}",
                    ["PosTimeout"] = $"{Setting.PosTimeout}",
                    ["PrintOrderRecapOnSplit"] = $"{(Setting.PrintOrderRecapOnSplit ? 1 : 0)}",
                },
                "ID=0");

            // Reapplies the values so the cash settings dictionary reflects the saved values
            // without reading the database again.
            ApplyPeripheralsToCashSettings();
        }

        private static void updateStruct()
        {
            SqlLiteHelper sqlLite = new SqlLiteHelper(_clientDbName);

            // Checks sqlite_master for the table. Only when it is absent is the table created with
            // its first nine columns and row 0 inserted with defaults such as StepSend 250, port
            // 12000 and language it-IT.
            if (sqlLite.ExecuteScalar("SELECT count(*) FROM sqlite_master WHERE type='table' AND name='Setting';").ToInt() == 0)
            {
                sqlLite.ExecuteNonQuery(
                    "CREATE TABLE IF NOT EXISTS Setting " +
                    "(ID INTEGER PRIMARY KEY, StepSend INTEGER NOT NULL, DeviceImportCommandPath TEXT NOT NULL, " +
                    "DeviceImportFilePath TEXT NOT NULL, DeviceImportType INTEGER NOT NULL, " +
                    "ComunicationPort INTEGER NOT NULL, DefaultLanguage TEXT NOT NULL, " +
                    "DeviceExportCommandPath TEXT NOT NULL, DeviceExportFilePath TEXT NOT NULL);");

                // This insert runs only in the branch that creates the table, so an existing table
                // that lacks row 0 is left as it is.
                sqlLite.Insert(
                    _settingTable,
                    new Dictionary<string, string>
                    {
                        ["ID"] = "0",
                        ["StepSend"] = "250",
                        ["DeviceImportCommandPath"] = "*.cmd",
                        ["DeviceImportFilePath"] = "*.txt",
                        ["DeviceImportType"] = "0",
                        ["ComunicationPort"] = "12000",
                        ["DefaultLanguage"] = "it-IT",
                        ["DeviceExportCommandPath"] = "*.cmd",
                        ["DeviceExportFilePath"] = "*.txt",
                    });
            }

            // Both export columns are already part of CREATE TABLE, so for a table created just
            // above these calls do nothing; they add the columns only to a table that lacks them.
            string colName = "DeviceExportCommandPath";
            string colType = "TEXT NOT NULL DEFAULT '*.cmd'";
            checkAndInsertColumn(sqlLite, _settingTable, colName, colType);

            colName = "DeviceExportFilePath";
            colType = "TEXT NOT NULL DEFAULT '*.txt'";
            checkAndInsertColumn(sqlLite, _settingTable, colName, colType);

            // Colonne periferiche: aggiunte anche ai DB esistenti con meno colonne
            string[] peripheralCols =
            {
                "CashBarrierId", "CashRtModel", "CashRtIp", "CashRtPort", "CashRtWithCashDrawer",
                "PosEnabled", "PosType", "PosIp", "PosPort", "PosIdTerminal", "PosIdCash",
                "PosExternalTicket", "PosTimeout", "PrintOrderRecapOnSplit",
            };
            // The types are matched to peripheralCols by index, and both arrays have 14 entries;
            // for example PosTimeout, at index 12, gets "INTEGER NOT NULL DEFAULT 180". A new
            // column needs an entry at the same position in both arrays.
            string[] peripheralTypes =
            {
                "INTEGER NOT NULL DEFAULT 0", "INTEGER NOT NULL DEFAULT 0", "TEXT NOT NULL DEFAULT ''", "INTEGER NOT NULL DEFAULT 0", "INTEGER NOT NULL DEFAULT 0",
                "INTEGER NOT NULL DEFAULT 0", "INTEGER NOT NULL DEFAULT 0", "TEXT NOT NULL DEFAULT ''", "INTEGER NOT NULL DEFAULT 0", "TEXT NOT NULL DEFAULT ''", "TEXT NOT NULL DEFAULT ''",
                "INTEGER NOT NULL DEFAULT 0", "INTEGER NOT NULL DEFAULT 180", "INTEGER NOT NULL DEFAULT 0",
            };
            for (int i = 0; i < peripheralCols.Length; i++)
            {
                checkAndInsertColumn(sqlLite, _settingTable, peripheralCols[i], peripheralTypes[i]);
            }
        }

        private static void checkAndInsertColumn(SqlLiteHelper sqlLite, string tableName, string colName, string colType)
        {
            if (!sqlLite.ColumnExists(tableName, colName))
            {
                // Each column is added with a DEFAULT, which SQLite requires for a NOT NULL column
                // added to a table that already has rows; the existing row 0 takes that default.
                sqlLite.ExecuteNonQuery($"ALTER TABLE {tableName} ADD COLUMN {colName} {colType};");
            }
        }
    }
}
