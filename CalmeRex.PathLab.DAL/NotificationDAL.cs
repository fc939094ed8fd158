/*
 * Stores a notification row stamped with Indian Standard Time, sends the message as an SMS through
 * OtherDAL, and returns the request's own notification filled in with its new ID and formatted
 * time. The INSERT and SELECT SCOPE_IDENTITY() run as one batch through DisplayData, whose data
 * adapter opens and closes the connection, so the returned identity row is also the success
 * signal.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.DAL
{
    public class NotificationDAL
    {
        ClassSQL clsql = new ClassSQL();

        public NotificationItemResponseObject SendNotification(NotificationItemRequestObject request)
        {
            try
            {
                // One value is both stored and returned, so the caller's CreatedOn matches the
                // row.
                DateTime createdOn = clsql.GetIndianStandardTime();
                SqlCommand cmd = new SqlCommand("INSERT INTO NOTIFICATIONS(NAME, MOBILE, MESSAGE, CREATEDON) VALUES(@NAME, @MOB, @MSG, @CON); SELECT SCOPE_IDENTITY() AS ID", clsql.Connection);
                cmd.Parameters.AddWithValue("@NAME", request.Notification.Name);
                cmd.Parameters.AddWithValue("@MOB", request.Notification.Mobile);
                cmd.Parameters.AddWithValue("@MSG", request.Notification.Message);
                cmd.Parameters.AddWithValue("@CON", createdOn);
                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    // The SMS goes out only after the row is stored; if SendSMS throws, the row
                    // stays and the exception reaches the caller.
                    new OtherDAL().SendSMS(request.Notification.Mobile, request.Notification.Message);

                    request.Notification.ID = Convert.ToInt64(dt.Rows[0]["ID"]);
                    // hh and tt give a 12-hour clock, so 14:05 becomes "02:05 PM" in an English
                    // culture.
                    request.Notification.CreatedOn = createdOn.ToString("dd-MM-yyyy hh:mm tt");
                    return new NotificationItemResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Notification sent successfully.",
                        Notification = request.Notification
                    };
                }
                else
                {
                    throw new CustomException("Internal error occurred. Unable to send notification.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
