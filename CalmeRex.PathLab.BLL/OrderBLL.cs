using System;
using CalmeRex.PathLab.DAL;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.BLL
{
    /// <summary>
    /// Order operations for API callers. Methods that take an id parse it before calling GetAPI, so
    /// a malformed id never uses up quota. The list methods have no such step.
    /// </summary>
    public class OrderBLL
    {
        /// <summary>
        /// Place Order via API Call
        /// </summary>
        /// <param name="request">Order to be placed</param>
        /// <returns>response</returns>
        public OrderResponseObject PlaceOrder(OrderRequestObject request)
        {
            try
            {
                // Credentials and IP are read from the request itself. A null request throws here
                // and comes back as code 1.
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(request.APIUserID, request.APIKey, request.IPAddress);
                if (apiResponse.ResponseCode == 0)
                {
                    OrderDAL orderDAL = new OrderDAL();
                    return orderDAL.PlaceOrder(request);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                // Code 2 means the call was refused by GetAPI or failed validation. Code 1, below,
                // is any other exception, such as one from OrderDAL.
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Reject Order from Admin Panel
        /// </summary>
        /// <param name="request">Order to be rejected</param>
        /// <returns>response</returns>
        public OrderResponseObject RejectOrder(OrderRequestObject request)
        {
            try
            {
                // Same API check as PlaceOrder; the request goes to OrderDAL unchanged.
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(request.APIUserID, request.APIKey, request.IPAddress);
                if (apiResponse.ResponseCode == 0)
                {
                    OrderDAL orderDAL = new OrderDAL();
                    return orderDAL.RejectOrder(request);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get all Orders by User.
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <param name="user">user ID</param>
        /// <returns>recordset and total count</returns>
        public OrderResponseObject GetAllOrdersByUser(string apiUser, string apiKey, string ip, string user)
        {
            try
            {
                // User ids are parsed as long, unlike the int area and district ids. Null, empty,
                // non-numeric or overflowing text gives "Invalid User ID." with code 2.
                long userId = 0;
                if (!long.TryParse(user, out userId))
                {
                    throw new CustomException("Invalid User ID.");
                }

                // Reached only with a parsed id, so GetAPI's usage count is not raised for
                // malformed input.
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    OrderDAL orderDAL = new OrderDAL();
                    return orderDAL.GetAllOrdersByUser(userId);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get all Completed Orders
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <returns>recordset and total count</returns>
        public OrderResponseObject GetAllCompletedOrders(string apiUser, string apiKey, string ip)
        {
            try
            {
                // There is no filter parameter: OrderDAL chooses the completed-order set, and each
                // call counts one API use.
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    OrderDAL orderDAL = new OrderDAL();
                    return orderDAL.GetAllCompletedOrders();
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get all Pending Orders
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <returns>recordset and total count</returns>
        public OrderResponseObject GetAllPendingOrders(string apiUser, string apiKey, string ip)
        {
            try
            {
                // Same pattern as GetAllCompletedOrders, but for pending orders.
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    OrderDAL orderDAL = new OrderDAL();
                    return orderDAL.GetAllPendingOrders();
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get all Rejected Orders
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <returns>recordset and total count</returns>
        public OrderResponseObject GetAllRejectedOrders(string apiUser, string apiKey, string ip)
        {
            try
            {
                // Same pattern as GetAllCompletedOrders, but for rejected orders.
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    OrderDAL orderDAL = new OrderDAL();
                    return orderDAL.GetAllRejectedOrders();
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get Order by ID
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <param name="id">order id</param>
        /// <returns>order detail</returns>
        public OrderResponseObject GetOrderByID(string apiUser, string apiKey, string ip, string id)
        {
            try
            {
                // Order ids are long. TryParse accepts leading or trailing whitespace, and
                // negative values pass through to OrderDAL.
                long orderId = 0;
                if (!long.TryParse(id, out orderId))
                {
                    throw new CustomException("Invalid Order ID.");
                }

                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    OrderDAL orderDAL = new OrderDAL();
                    return orderDAL.GetOrderByID(orderId);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get all Orders by Area.
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <param name="area">area ID</param>
        /// <returns>recordset and total count</returns>
        public OrderResponseObject GetOrdersByArea(string apiUser, string apiKey, string ip, string area)
        {
            try
            {
                // Area ids are int, matching AreaBLL's district parse, so values above
                // int.MaxValue fail here as invalid.
                int areaId = 0;
                if (!int.TryParse(area, out areaId))
                {
                    throw new CustomException("Invalid Area ID.");
                }

                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    OrderDAL orderDAL = new OrderDAL();
                    return orderDAL.GetOrdersByArea(areaId);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                OrderResponseObject result = new OrderResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }
    }
}
