/*
 * Runs MySQL stored procedures against the connection string named ServiceLog in the app config.
 * Each public call opens its own connection through Open and builds a stored-procedure command
 * whose parameters come from the Hashtable's entries. It runs the command and disposes the
 * connection when the using block ends.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace DownloadOmni
{
    public class DAL
    {
        /// <summary>
        /// Converts the first column of the first row with Convert.ToInt32, so a procedure that
        /// returns no rows yields 0.
        /// </summary>
        public int execute_sprc_with_return(string procedure, Hashtable param)
        {
            using (MySqlConnection connection = Open())
            {
                return Convert.ToInt32(CreateCommand(connection, procedure, param).ExecuteScalar());
            }
        }

        public void execute_sprc(string procedure, Hashtable param)
        {
            using (MySqlConnection connection = Open())
            {
                CreateCommand(connection, procedure, param).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The caller owns the returned open connection and must dispose it; the tests call this
        /// directly to read log rows.
        /// </summary>
        public static MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["ServiceLog"].ConnectionString);
            connection.Open();
            return connection;
        }

        private MySqlCommand CreateCommand(MySqlConnection connection, string procedure, Hashtable param)
        {
            MySqlCommand command = new MySqlCommand(procedure, connection);
            command.CommandType = CommandType.StoredProcedure;
            // Each key becomes a parameter name, so a key that is not a string makes the cast
            // throw.
            foreach (DictionaryEntry entry in param)
            {
                command.Parameters.AddWithValue((string)entry.Key, entry.Value);
            }
            return command;
        }
    }
}
