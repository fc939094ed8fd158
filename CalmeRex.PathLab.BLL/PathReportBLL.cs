using System;
using CalmeRex.PathLab.DAL;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.BLL
{
    /// <summary>
    /// Pathology report lookups. Each method parses its id as long, then checks API access, then
    /// queries PathReportDAL.
    /// </summary>
    public class PathReportBLL
    {
        /// <summary>
        /// Get Pathology Reports by Order
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <param name="order">order id</param>
        /// <returns>recordset and total count</returns>
        public PathReportItemResponseObject GetReportsByOrder(string apiUser, string apiKey, string ip, string order)
        {
            try
            {
                // Because the id is parsed first, a bad order id returns "Invalid Order ID." with
                // code 2 and GetAPI does not count a call. Whitespace around the digits is
                // accepted, and negatives pass.
                long orderId = 0;
                if (!long.TryParse(order, out orderId))
                {
                    throw new CustomException("Invalid Order ID.");
                }

                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    PathReportDAL reportDAL = new PathReportDAL();
                    return reportDAL.GetReportsByOrder(orderId);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                PathReportItemResponseObject result = new PathReportItemResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                PathReportItemResponseObject result = new PathReportItemResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get Pathology Reports by User
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <param name="userID">user id</param>
        /// <returns>recordset and total count</returns>
        public PathReportItemResponseObject GetReportsByUser(string apiUser, string apiKey, string ip, string userID)
        {
            try
            {
                // User ids are long here, as in OrderBLL.GetAllOrdersByUser, so the same value
                // works for both.
                long userId = 0;
                if (!long.TryParse(userID, out userId))
                {
                    throw new CustomException("Invalid User ID.");
                }

                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    PathReportDAL reportDAL = new PathReportDAL();
                    return reportDAL.GetReportsByUser(userId);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                // Code 2 is for a bad id or a refused API call. Code 1 is for errors from
                // PathReportDAL.
                PathReportItemResponseObject result = new PathReportItemResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                PathReportItemResponseObject result = new PathReportItemResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }
    }
}
