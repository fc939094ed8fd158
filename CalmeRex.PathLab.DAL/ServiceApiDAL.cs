/*
 * Looks up an API user ID and key pair and updates its usage count through the stored procedures
 * USP_GetAPI and USP_UpdateAPIUsageCount, called through SqlHelper on clsql.Connection. Unlike the
 * other DAL classes here, both methods catch every exception and return it as ResponseCode 1 with
 * the exception's message, so callers check the code instead of catching. Both methods close the
 * shared connection in finally, whether they succeed or not.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.DAL
{
    public class ServiceApiDAL
    {
        ClassSQL clsql = new ClassSQL();

        public ServiceAPIResponseObject GetAPI(RequestObject request)
        {
            try
            {
                // A null request, or a missing user ID or key, is rejected before any database
                // call. The resulting CustomException is caught below and returned as code 1.
                if (request == null)
                {
                    throw new CustomException("Internal error occurred.");
                }
                if (string.IsNullOrEmpty(request.APIUserID))
                {
                    throw new CustomException("Invalid API call. Please check User ID and API Key.");
                }
                if (string.IsNullOrEmpty(request.APIKey))
                {
                    throw new CustomException("Invalid API call. Please check User ID and API Key.");
                }

                SqlDataReader dr = SqlHelper.ExecuteReader(clsql.Connection, CommandType.StoredProcedure, "USP_GetAPI", new SqlParameter[] {
                     new SqlParameter("@UserID",request.APIUserID),
                     new SqlParameter("@Key",request.APIKey)
                 });

                ServiceAPI objAPI = new ServiceAPI();
                // If several rows come back, each one overwrites the fields, so the last row wins.
                // With no rows the loop never runs, and objAPI keeps its constructed values.
                while (dr.Read())
                {
                    int n = dr.GetOrdinal("ID");
                    objAPI.ID = dr.GetInt32(n);

                    n = dr.GetOrdinal("APIKey");
                    objAPI.APIKey = dr.GetString(n);

                    n = dr.GetOrdinal("BypassIP");
                    // BypassIP and IsActive are read as strings and count as true only when they
                    // equal "1". GetString throws on a NULL or on a non-string column, and the
                    // catch reports that as code 1.
                    objAPI.BypassIPCheck = dr.GetString(n) == "1";

                    n = dr.GetOrdinal("CreatedOn");
                    objAPI.CreatedOn = dr.GetDateTime(n);

                    n = dr.GetOrdinal("IPAddress");
                    objAPI.IPAddress = dr.GetString(n);

                    n = dr.GetOrdinal("IsActive");
                    objAPI.IsActive = dr.GetString(n) == "1";

                    n = dr.GetOrdinal("UsageCount");
                    objAPI.UsageCount = dr.GetInt64(n);

                    n = dr.GetOrdinal("UsageLimit");
                    objAPI.UsageLimit = dr.GetInt64(n);

                    n = dr.GetOrdinal("UserID");
                    objAPI.UserID = dr.GetString(n);
                }

                // The outcome is decided by ID: a row that set a nonzero ID gives code 0 and
                // "Success", otherwise code 1 and "No data found." ServiceAPI is attached in both
                // cases.
                return new ServiceAPIResponseObject
                {
                    ResponseCode = (objAPI != null && objAPI.ID != 0) ? 0 : 1,
                    ResponseMessage = (objAPI != null && objAPI.ID != 0) ? "Success" : "No data found.",
                    ServiceAPI = objAPI
                };

            }
            catch (Exception ex)
            {
                return new ServiceAPIResponseObject
                {
                    ResponseCode = 1,
                    ResponseMessage = ex.Message
                };
            }
            finally
            {
                // Runs even when validation threw before any query, so the connection is closed on
                // every path.
                clsql.Connection.Close();
            }
        }

        /// <summary>
        /// Asks USP_UpdateAPIUsageCount to record usage for the given user ID and key. The result
        /// comes from the procedure's two output parameters, not from a row count.
        /// </summary>
        public ServiceAPIResponseObject UpdateUsageCount(ServiceAPIRequestObject request)
        {
            try
            {
                if (request == null)
                {
                    throw new CustomException("Internal error occurred.");
                }
                if (request.ServiceAPI == null)
                {
                    throw new CustomException("Internal error occurred.");
                }

                // Output parameters are typed up front; @ResponseMessage is a varchar sized to 50
                // characters.
                SqlParameter responseCode = new SqlParameter("@ResponseCode", SqlDbType.Int);
                responseCode.Direction = ParameterDirection.Output;

                SqlParameter responseMessage = new SqlParameter("@ResponseMessage", SqlDbType.VarChar, 50);
                responseMessage.Direction = ParameterDirection.Output;

                SqlHelper.ExecuteNonQuery(clsql.Connection, CommandType.StoredProcedure, "USP_UpdateAPIUsageCount", new SqlParameter[] {
                    new SqlParameter("@UserID",request.ServiceAPI.UserID),
                    new SqlParameter("@Key",request.ServiceAPI.APIKey),
                    responseCode,
                    responseMessage
                });

                // The values are read after the call returns. If the procedure leaves
                // @ResponseCode unset, it is DBNull, Convert.ToInt32 throws, and the catch returns
                // code 1 with that exception's message.
                return new ServiceAPIResponseObject
                {
                    ResponseCode = Convert.ToInt32(responseCode.Value),
                    ResponseMessage = Convert.ToString(responseMessage.Value)
                };
            }
            catch (Exception ex)
            {
                return new ServiceAPIResponseObject
                {
                    ResponseCode = 1,
                    ResponseMessage = ex.Message
                };
            }
            finally
            {
                clsql.Connection.Close();
            }
        }
    }
}
