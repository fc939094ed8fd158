/*
 * Sends a notification only after an API check: the request's own credentials and address go to
 * ServiceApiBLL.GetAPI, and only a response code of 0 passes the request on to NotificationDAL.
 * Failures come back as a NotificationItemResponseObject instead of an exception, with code 2 for
 * a CustomException and code 1 for anything else.
 */
using System;
using CalmeRex.PathLab.DAL;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.BLL
{
    public class NotificationBLL
    {
        /// <summary>
        /// Send a notification
        /// </summary>
        /// <param name="request">notification item details</param>
        /// <returns>response</returns>
        public NotificationItemResponseObject SendNotification(NotificationItemRequestObject request)
        {
            try
            {
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(request.APIUserID, request.APIKey, request.IPAddress);
                if (apiResponse.ResponseCode == 0)
                {
                    NotificationDAL notificationDAL = new NotificationDAL();
                    return notificationDAL.SendNotification(request);
                }
                else
                {
                    // Thrown inside the try so that the handler below turns a rejected check into
                    // code 2 with the check's own message.
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                NotificationItemResponseObject result = new NotificationItemResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                // A null request also ends up here, because reading its fields throws before the
                // check runs.
                NotificationItemResponseObject result = new NotificationItemResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }
    }
}
