using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Common
{
    /// <summary>
    /// A small helper over one SQLite database file. A bare file name is resolved against the
    /// working folder, which is the client's folder when the client is started.
    /// </summary>
    public class SqlLiteHelper
    {
        private readonly string _connectionString;

        public SqlLiteHelper(string fileName)
        {
            _connectionString = new SqliteConnectionStringBuilder { DataSource = fileName }.ToString();
        }

        /// <summary>
        /// Runs a query and returns its rows; the table's primary key is set from the queried
        /// table's key columns, so callers can use Rows.Find.
        /// </summary>
        public DataTable GetDataTable(string sql)
        {
            using (SqliteConnection connection = open())
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                DataTable schema = reader.GetSchemaTable();
                DataTable table = new DataTable();
                table.Load(reader);
                table.PrimaryKey = schema.Rows.Cast<DataRow>()
                    .Where(r => r["IsKey"] is true)
                    .Select(r => table.Columns[(string)r["ColumnName"]])
                    .ToArray();
                return table;
            }
        }

        public object ExecuteScalar(string sql)
        {
            using (SqliteConnection connection = open())
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                return command.ExecuteScalar();
            }
        }

        public int ExecuteNonQuery(string sql)
        {
            using (SqliteConnection connection = open())
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts one row; the values go in as parameters.
        /// </summary>
        public int Insert(string tableName, Dictionary<string, string> values)
        {
            string columns = string.Join(", ", values.Keys);
            string parameters = string.Join(", ", values.Keys.Select((k, i) => $"@p{i}"));
            return execute($"INSERT INTO {tableName} ({columns}) VALUES ({parameters});", values.Values);
        }

        /// <summary>
        /// Updates the rows that match the where clause; the values go in as parameters.
        /// </summary>
        public int Update(string tableName, Dictionary<string, string> values, string where)
        {
            string set = string.Join(", ", values.Keys.Select((k, i) => $"{k} = @p{i}"));
            return execute($"UPDATE {tableName} SET {set} WHERE {where};", values.Values);
        }

        public bool ColumnExists(string tableName, string columnName)
        {
            using (SqliteConnection connection = open())
            using (SqliteCommand command = new SqliteCommand("SELECT count(*) FROM pragma_table_info(@table) WHERE name = @column;", connection))
            {
                command.Parameters.AddWithValue("@table", tableName);
                command.Parameters.AddWithValue("@column", columnName);
                return (long)command.ExecuteScalar() > 0;
            }
        }

        private int execute(string sql, IEnumerable<string> values)
        {
            using (SqliteConnection connection = open())
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                int i = 0;
                foreach (string value in values)
                    command.Parameters.AddWithValue($"@p{i++}", value);
                return command.ExecuteNonQuery();
            }
        }

        private SqliteConnection open()
        {
            SqliteConnection connection = new SqliteConnection(_connectionString);
            connection.Open();
            return connection;
        }
    }
}
