using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using DrameTro.OQ.GSP.Properties;

namespace DrameTro.OQ.Common
{
    /// <summary>
    /// Access to the MariaDB (MySQL) database (schema "trading", see db/trading.sql). The user and
    /// password come from the settings DBUser and DBPassword.
    /// </summary>
    public static class DBUtility
    {
        public const string DatabaseName = "trading";

        public static string GetConnectionString(string dbHost)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = dbHost;
            builder.Database = DatabaseName;
            builder.UserID = Settings.Default.DBUser;
            builder.Password = Settings.Default.DBPassword;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Writes one row with REPLACE INTO database.table (columns) VALUES (@p0, ...): the row
        /// takes the place of any row with the same primary key. Column names come from the
        /// keys, values go as parameters (null as NULL). Errors are thrown to the caller.
        /// </summary>
        public static void Replace(string connectionString, string database, string table, Dictionary<string, object> values)
        {
            List<string> columns = values.Keys.ToList();
            string sql = string.Format("REPLACE INTO {0}.{1} ({2}) VALUES ({3})",
                QuoteName(database), QuoteName(table),
                string.Join(",", columns.Select(QuoteName)),
                string.Join(",", columns.Select((c, i) => "@p" + i)));

            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[columns[i]] ?? DBNull.Value);
                }
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Quotes a schema, table or column name with backticks (names cannot be parameters).
        /// </summary>
        private static string QuoteName(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }
    }
}
