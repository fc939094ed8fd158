/*
 * Static helpers that run a command of a given type with given parameters on a caller's
 * connection, returning either a data reader or the affected-row count; both build their command
 * through PrepareCommand.
 */
using System.Data;
using System.Data.SqlClient;

namespace CalmeRex.PathLab.DAL
{
    public static class SqlHelper
    {
        public static SqlDataReader ExecuteReader(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            return PrepareCommand(connection, commandType, commandText, commandParameters).ExecuteReader();
        }

        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            return PrepareCommand(connection, commandType, commandText, commandParameters).ExecuteNonQuery();
        }

        private static SqlCommand PrepareCommand(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            // Only a Closed connection is opened, and nothing here closes it again, so the caller
            // must close it once any reader is done.
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }
            SqlCommand cmd = new SqlCommand(commandText, connection);
            cmd.CommandType = commandType;
            cmd.Parameters.AddRange(commandParameters);
            return cmd;
        }
    }
}
