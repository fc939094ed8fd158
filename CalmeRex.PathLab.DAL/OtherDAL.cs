/*
 * Reads the entries of one lookup list from the COMMONLOOKUP table and sends SMS messages through
 * an HTTP gateway whose URL template comes from the app settings. GetLookupValue goes through a
 * ClassSQL helper and its IsSuccess flag, like the order queries. SendSMS works on its own and
 * needs no database.
 */
using System;
using System.Linq;
using CalmeRex.PathLab.DTO;
using System.Data.SqlClient;
using System.Data;

namespace CalmeRex.PathLab.DAL
{
    public class OtherDAL
    {
        ClassSQL clsql = new ClassSQL();
        /// <summary>
        /// Returns the entries that are not deleted for the given lookup ID, sorted by ORDERING.
        /// Each item's LutID is copied from the argument rather than read from the row.
        /// </summary>
        public ResponseObject GetLookupValue(string lutid)
        {
            try
            {
                string query = "SELECT ID, LUTID, LUTCODE, LUTDESCRIPTION, CREATEDON, ISDEFAULT, ISVISIBLE, ORDERING, LANGUAGE FROM COMMONLOOKUP WITH(NOLOCK) WHERE ISDELETED=0 AND LUTID=@LUTID ORDER BY ORDERING";
                // No connection is attached to this command. It is handed to clsql.DisplayData as
                // it is.
                SqlCommand cmd = new SqlCommand(query);
                cmd.Parameters.AddWithValue("@LUTID", lutid);
                
                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    ResponseObject result = new ResponseObject();
                    result.ResponseMessage = "Success";
                    result.ResponseCode = 0;
                    result.LookupItems = dt.AsEnumerable().Select(dr => new LookupItem
                    {
                        CreatedOn = Convert.ToDateTime(dr["CreatedOn"]),
                        ID = Convert.ToInt64(dr["ID"]),
                        IsDefault = Convert.ToBoolean(dr["IsDefault"]),
                        IsVisible = Convert.ToBoolean(dr["IsVisible"]),
                        LutCode = Convert.ToString(dr["LutCode"]),
                        LutDescription = Convert.ToString(dr["LutDescription"]),
                        LutID = lutid,
                       Ordering = Convert.ToInt32(dr["Ordering"])
                    }).ToList();

                    return result;
                }
                throw new CustomException("No data found.");
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closes the helper's connection after either a return or a throw.
                clsql.Connection.Close();
            }
        }


        /// <summary>
        /// The SMSGatewayURL setting must be a format string with {0} for the number and {1} for
        /// the text, and both are percent-escaped first.
        /// </summary>
        public ResponseObject SendSMS(string mobile, string message)
        {
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                // The gateway's response body is discarded, so success is reported whenever the
                // request does not throw. WebClient throws a WebException for HTTP error statuses.
                client.DownloadString(string.Format(System.Configuration.ConfigurationManager.AppSettings["SMSGatewayURL"], Uri.EscapeDataString(mobile), Uri.EscapeDataString(message)));
            }
            return new ResponseObject { ResponseCode = 0, ResponseMessage = "SMS sent successfully." };
        }

    }
}
