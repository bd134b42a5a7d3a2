/*
 * Runs one SQL statement on a new MySQL connection built from SharedData.DBHost and returns every
 * result row as an object array, in reader order. Values are bound by position as @p0, @p1 and so
 * on, so the SQL must name them that way.
 */
using System.Collections.Generic;
using DrameTro.OQ.Common;
using DrameTro.OQ.Share;
using MySqlConnector;

namespace DrameTro.OQ.GSP.Tests
{
    /// <summary>Reads and writes the trading schema the way an operator would, for the tests.</summary>
    internal static class Db
    {
        public static List<object[]> Query(string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (var connection = new MySqlConnection(DBUtility.GetConnectionString(SharedData.DBHost)))
            using (var command = new MySqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            // The list is empty when the statement returns no rows.
            return rows;
        }
    }
}
