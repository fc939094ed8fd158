using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace CalmeRex.PathLab.DAL
{
    public class ClassSQL
    {
        /// <summary>
        /// Each ClassSQL owns one connection built from the "PathLab" connection string. If that
        /// entry is absent, the indexer returns null and constructing the class throws.
        /// </summary>
        public SqlConnection Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["PathLab"].ConnectionString);

        public bool IsSuccess { get; set; }

        /// <summary>
        /// Runs a query and returns its rows. IsSuccess tells if any row was found.
        /// </summary>
        public DataTable DisplayData(SqlCommand cmd)
        {
            // A command without a connection gets this instance's connection.
            if (cmd.Connection == null)
            {
                cmd.Connection = Connection;
            }
            DataTable dt = new DataTable();
            // Fill opens a closed connection and closes it again, but leaves an already open one
            // open.
            new SqlDataAdapter(cmd).Fill(dt);
            IsSuccess = dt.Rows.Count > 0;
            return dt;
        }

        /// <summary>
        /// Runs an INSERT, UPDATE or DELETE. IsSuccess tells if any row was changed.
        /// A connection that was closed is opened for the command and closed again.
        /// </summary>
        public void InsertData(SqlCommand cmd)
        {
            bool opened = cmd.Connection.State == ConnectionState.Closed;
            try
            {
                if (opened)
                {
                    cmd.Connection.Open();
                }
                IsSuccess = cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                if (opened)
                {
                    cmd.Connection.Close();
                }
            }
        }

        public DateTime GetIndianStandardTime()
        {
            // India keeps UTC+5:30 all year, so a fixed offset is used. The result keeps
            // DateTimeKind.Utc although it holds Indian local time.
            return DateTime.UtcNow.AddHours(5.5);
        }
    }
}
