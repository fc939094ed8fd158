/*
 * Reads and writes lab orders in SQL Server through the ClassSQL helper held in the clsql field.
 * PlaceOrder sends an order's header values and its line items to a stored procedure and reports
 * the procedure's output code and message. RejectOrder flags one order as rejected with a direct
 * UPDATE. The read methods all select the same eleven columns from VIEW_ORDERS with different
 * filters, pass the command to clsql.DisplayData, and map each row to an Order with nested Area
 * and User objects; GetOrderByID also loads the order's detail lines. Failures come back as
 * CustomException or as the rethrown original exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalmeRex.PathLab.DTO;
using System.Data.SqlClient;
using System.Data;

namespace CalmeRex.PathLab.DAL
{
    public class OrderDAL
    {
        /// <summary>
        /// One helper per OrderDAL instance, so every method on the same instance works with the
        /// same clsql.Connection object and the same IsSuccess flag.
        /// </summary>
        ClassSQL clsql = new ClassSQL();
        /// <summary>
        /// Requires request.Order with OrderDetails, User and Area set, because their members are
        /// read without null checks. Returns the procedure's own ResponseCode and ResponseMessage
        /// rather than a fixed success value.
        /// </summary>
        public OrderResponseObject PlaceOrder(OrderRequestObject request)
        { 
            try
            {
                // The shared connection may already be open from an earlier call, and calling Open
                // on an open connection throws, so it is opened only when closed.
                if(clsql.Connection.State==ConnectionState.Closed)
                {
                    clsql.Connection.Open();
                }
                SqlCommand cmd = new SqlCommand("USP_PlaceOrder", clsql.Connection);
                cmd.CommandType = CommandType.StoredProcedure;
                // Collects the line items so they can be sent as one table-valued parameter. A
                // DataTable passed through AddWithValue is sent as a structured value.
                DataTable Items = new DataTable();

                // Table-valued columns are matched by position, so this order (item, package flag,
                // amount) must stay as it is. The columns are added without a type, so they hold
                // strings.
                Items.Columns.Add("ItemID");
                Items.Columns.Add("IsPackage");
                Items.Columns.Add("Amount");
                
                // One row per order detail. The item's own ID goes in the first column, whether it
                // refers to a test or a package.
                foreach (var item in request.Order.OrderDetails)
                {
                    Items.Rows.Add(item.ID, item.IsPackage, item.Amount);
                }
                cmd.Parameters.AddWithValue("@TotalAmount", request.Order.OrderAmount);
                cmd.Parameters.AddWithValue("@User", request.Order.User.ID);
                cmd.Parameters.AddWithValue("@Address1", request.Order.Address1);
                // A null or empty second address is sent as DBNull so the column is stored as NULL
                // rather than as an empty string.
                cmd.Parameters.AddWithValue("@Address2", (!string.IsNullOrEmpty(request.Order.Address2)) ? request.Order.Address2 : (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@Area", request.Order.Area.ID);
                cmd.Parameters.AddWithValue("@PaymentMode", request.Order.PaymentMode);
                cmd.Parameters.AddWithValue("@Items", Items);
                // The procedure fills both output parameters. Their values can only be read after
                // ExecuteNonQuery has returned.
                SqlParameter prmCode = new SqlParameter("@ResponseCode", SqlDbType.Int);
                prmCode.Direction = ParameterDirection.Output;
                // Output messages are capped at 100 characters by this declared size.
                SqlParameter prmMsg = new SqlParameter("@ResponseMessage", SqlDbType.NVarChar, 100);
                prmMsg.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(prmCode);
                cmd.Parameters.Add(prmMsg);
                // The count of affected rows decides the outcome. Zero rows means the procedure
                // changed nothing, and its message becomes the exception text.
                int Rows = cmd.ExecuteNonQuery();
                if(Rows>0)
                {
                    return new OrderResponseObject 
                    { 
                     ResponseCode=Convert.ToInt32(prmCode.Value), ResponseMessage=Convert.ToString(prmMsg.Value)
                    };
                }
                else
                {
                    // The same output message that would describe success is used here to explain
                    // the failure.
                    throw new CustomException(Convert.ToString(prmMsg.Value));
                }
            }
            catch (Exception)
            {
                
                throw;
            }
            finally
            {
                
                // Runs after both the return and the throw paths, so the shared connection is
                // closed whatever the outcome.
                clsql.Connection.Close();
            }

        }
        /// <summary>
        /// Only request.Order.ID is used. A successful update returns code 0 with a fixed message.
        /// </summary>
        public OrderResponseObject RejectOrder(OrderRequestObject request)
        {
            try
            {
                // Builds a separate connection from the shared connection's string and disposes it
                // when the block ends, so the UPDATE does not reuse the shared connection's state.
                using(SqlConnection conn = new SqlConnection(clsql.Connection.ConnectionString))
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand("UPDATE ORDERS SET ISREJECTED=1 WHERE ID=@ID",conn);
                    cmd.Parameters.AddWithValue("@ID", request.Order.ID);
                    // No matching ID means zero affected rows, which is reported as an internal
                    // error rather than as a missing order.
                    if (cmd.ExecuteNonQuery()>0)
                    {
                        return new OrderResponseObject 
                        {
                         ResponseCode=0, ResponseMessage="Order rejected successfully."   
                        };
                    }
                    else
                    {
                        throw new CustomException( "Internal error occurred. Unable to reject.");
                    }
                }
            }
            catch (Exception)
            {
                
                throw;
            }
            finally
            {
                
                clsql.Connection.Close();
            }
        }
        /// <summary>
        /// Lists a user's orders that are not rejected. Every field of Order is filled except
        /// OrderDetails, which is left unset.
        /// </summary>
        public OrderResponseObject GetAllOrdersByUser(long user)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, ORDERDATE, USERID, USERNAME, AREAID, AREANAME, ORDERAMOUNT, ISORDERCOMPLETED, ADDRESS1, ADDRESS2, PAYMENTMODE FROM VIEW_ORDERS WHERE USERID=@UID AND ISREJECTED=0",clsql.Connection);
                cmd.Parameters.AddWithValue("@UID", user);
                
                // A false IsSuccess after this call is treated as "no data", and the method throws
                // instead of returning an empty list.
                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    // OrderDate becomes text as day-month-year with a 12-hour clock and an AM/PM
                    // marker. For example, 14:05 is shown as 02:05 PM. A NULL ADDRESS2 becomes an
                    // empty string through Convert.ToString.
                    List<Order> result = dt.AsEnumerable().Select(dr => new Order
                    {
                        ID = Convert.ToInt32(dr["ID"]),
                        Address1 = Convert.ToString(dr["Address1"]),
                        Address2 = Convert.ToString(dr["Address2"]),
                        Area = new Area
                        {
                            ID = Convert.ToInt32(dr["AreaID"]),
                            AreaName = Convert.ToString(dr["AreaName"])
                        },
                        IsOrderCompleted = Convert.ToBoolean(dr["IsOrderCompleted"]),
                        OrderAmount = Convert.ToDecimal(dr["OrderAmount"]),
                       OrderDate= Convert.ToDateTime(dr["OrderDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        PaymentMode = Convert.ToString(dr["PaymentMode"]),
                        User = new User
                        {
                            ID = Convert.ToInt64(dr["UserID"]),
                            Name = Convert.ToString(dr["UserName"])
                        }
                    }).ToList();

                    return new OrderResponseObject { ResponseCode = 0, ResponseMessage = "Success", Orders=result };
                }
                // Only reached when IsSuccess is false, because the success branch returns.
                throw new CustomException("No data found.");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same row mapping as GetAllOrdersByUser, filtered to completed orders that are not
        /// rejected.
        /// </summary>
        public OrderResponseObject GetAllCompletedOrders()
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, ORDERDATE, USERID, USERNAME, AREAID, AREANAME, ORDERAMOUNT, ISORDERCOMPLETED, ADDRESS1, ADDRESS2, PAYMENTMODE FROM VIEW_ORDERS WHERE ISORDERCOMPLETED=1 AND ISREJECTED=0", clsql.Connection);

                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    List<Order> result = dt.AsEnumerable().Select(dr => new Order
                    {
                        ID = Convert.ToInt32(dr["ID"]),
                        Address1 = Convert.ToString(dr["Address1"]),
                        Address2 = Convert.ToString(dr["Address2"]),
                        Area = new Area
                        {
                            ID = Convert.ToInt32(dr["AreaID"]),
                            AreaName = Convert.ToString(dr["AreaName"])
                        },
                        IsOrderCompleted = Convert.ToBoolean(dr["IsOrderCompleted"]),
                        OrderAmount = Convert.ToDecimal(dr["OrderAmount"]),
                        OrderDate = Convert.ToDateTime(dr["OrderDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        PaymentMode = Convert.ToString(dr["PaymentMode"]),
                        User = new User
                        {
                            ID = Convert.ToInt64(dr["UserID"]),
                            Name = Convert.ToString(dr["UserName"])
                        }
                    }).ToList();

                    return new OrderResponseObject { ResponseCode = 0, ResponseMessage = "Success", Orders = result };
                }
                throw new CustomException("No data found.");
            }
            catch (Exception)
            {
                throw;
            }
            
        }
        /// <summary>
        /// Same row mapping as GetAllOrdersByUser, filtered to orders that are not yet completed
        /// and not rejected.
        /// </summary>
        public OrderResponseObject GetAllPendingOrders()
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, ORDERDATE, USERID, USERNAME, AREAID, AREANAME, ORDERAMOUNT, ISORDERCOMPLETED, ADDRESS1, ADDRESS2, PAYMENTMODE FROM VIEW_ORDERS WHERE ISORDERCOMPLETED=0 AND ISREJECTED=0", clsql.Connection);

                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    List<Order> result = dt.AsEnumerable().Select(dr => new Order
                    {
                        ID = Convert.ToInt32(dr["ID"]),
                        Address1 = Convert.ToString(dr["Address1"]),
                        Address2 = Convert.ToString(dr["Address2"]),
                        Area = new Area
                        {
                            ID = Convert.ToInt32(dr["AreaID"]),
                            AreaName = Convert.ToString(dr["AreaName"])
                        },
                        IsOrderCompleted = Convert.ToBoolean(dr["IsOrderCompleted"]),
                        OrderAmount = Convert.ToDecimal(dr["OrderAmount"]),
                        OrderDate = Convert.ToDateTime(dr["OrderDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        PaymentMode = Convert.ToString(dr["PaymentMode"]),
                        User = new User
                        {
                            ID = Convert.ToInt64(dr["UserID"]),
                            Name = Convert.ToString(dr["UserName"])
                        }
                    }).ToList();

                    return new OrderResponseObject { ResponseCode = 0, ResponseMessage = "Success", Orders = result };
                }
                throw new CustomException("No data found.");
            }
            catch (Exception)
            {

                throw;
            }
        }

         /// <summary>
         /// Same row mapping as the other lists, filtered to rejected orders whether or not they
         /// are completed. ISREJECTED is not part of the mapped columns.
         /// </summary>
         public OrderResponseObject GetAllRejectedOrders()
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, ORDERDATE, USERID, USERNAME, AREAID, AREANAME, ORDERAMOUNT, ISORDERCOMPLETED, ADDRESS1, ADDRESS2, PAYMENTMODE FROM VIEW_ORDERS WHERE ISREJECTED=1", clsql.Connection);

                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    List<Order> result = dt.AsEnumerable().Select(dr => new Order
                    {
                        ID = Convert.ToInt32(dr["ID"]),
                        Address1 = Convert.ToString(dr["Address1"]),
                        Address2 = Convert.ToString(dr["Address2"]),
                        Area = new Area
                        {
                            ID = Convert.ToInt32(dr["AreaID"]),
                            AreaName = Convert.ToString(dr["AreaName"])
                        },
                        IsOrderCompleted = Convert.ToBoolean(dr["IsOrderCompleted"]),
                        OrderAmount = Convert.ToDecimal(dr["OrderAmount"]),
                        OrderDate = Convert.ToDateTime(dr["OrderDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        PaymentMode = Convert.ToString(dr["PaymentMode"]),
                        User = new User
                        {
                            ID = Convert.ToInt64(dr["UserID"]),
                            Name = Convert.ToString(dr["UserName"])
                        }
                    }).ToList();

                    return new OrderResponseObject { ResponseCode = 0, ResponseMessage = "Success", Orders = result };
                }
                throw new CustomException("No data found.");
            }
            catch (Exception)
            {

                throw;
            }
        }

         /// <summary>
         /// Unlike the list methods, this one does not filter on ISREJECTED, so a rejected order is
         /// also returned. The result goes in Order instead of Orders.
         /// </summary>
         public OrderResponseObject GetOrderByID(long id)
         {
             try
             {
                 SqlCommand cmd = new SqlCommand("SELECT ID, ORDERDATE, USERID, USERNAME, AREAID, AREANAME, ORDERAMOUNT, ISORDERCOMPLETED, ADDRESS1, ADDRESS2, PAYMENTMODE FROM VIEW_ORDERS WHERE ID=@ID", clsql.Connection);
                 cmd.Parameters.AddWithValue("@ID", id);
                 
                 DataTable dt = clsql.DisplayData(cmd);
                 if (clsql.IsSuccess)
                 {
                     // FirstOrDefault keeps only the first row. When the query returns no rows,
                     // result is null and the method still returns code 0 with Order set to null.
                     Order result = dt.AsEnumerable().Select(dr => new Order
                     {
                         ID = Convert.ToInt32(dr["ID"]),
                         Address1 = Convert.ToString(dr["Address1"]),
                         Address2 = Convert.ToString(dr["Address2"]),
                         Area = new Area
                         {
                             ID = Convert.ToInt32(dr["AreaID"]),
                             AreaName = Convert.ToString(dr["AreaName"])
                         },
                         IsOrderCompleted = Convert.ToBoolean(dr["IsOrderCompleted"]),
                         OrderAmount = Convert.ToDecimal(dr["OrderAmount"]),
                         OrderDate = Convert.ToDateTime(dr["OrderDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                         PaymentMode = Convert.ToString(dr["PaymentMode"]),
                         User = new User
                         {
                             ID = Convert.ToInt64(dr["UserID"]),
                             Name = Convert.ToString(dr["UserName"])
                         }
                     }).FirstOrDefault();
                     if (result != null)
                     {
                         // The command variable is reused for the detail query on the same
                         // connection, with the same id value bound to @ID.
                         cmd = new SqlCommand("SELECT ID, ITEMID, ISPACKAGE, AMOUNT FROM ORDERDETAILS WHERE ORDERID=@ID", clsql.Connection);
                         cmd.Parameters.AddWithValue("@ID", id);
                         DataTable subtable = clsql.DisplayData(cmd);
                         if(clsql.IsSuccess)
                         {
                             // A fresh list is created only when the detail query succeeds.
                             // Otherwise OrderDetails keeps whatever default the Order class gives
                             // it.
                             result.OrderDetails = new List<OrderDetail>();
                             for (int i = 0; i < subtable.Rows.Count; i++)
                             {
                                 // The package flag decides where ITEMID is placed. For example, a
                                 // row with ISPACKAGE=1 and ITEMID=7 gives Package.ID=7 and leaves
                                 // Test unset, and ISPACKAGE=0 gives Test.ID=7 instead.
                                 if (Convert.ToBoolean(subtable.Rows[i]["IsPackage"]))
                                 {
                                     OrderDetail detail = new OrderDetail 
                                     { 
                                     Amount=Convert.ToDecimal(subtable.Rows[i]["Amount"]), ID=Convert.ToInt64(subtable.Rows[i]["ID"]),
                                      IsPackage=true
                                     };
                                     // Only the ID of the package is filled. Its other members are
                                     // not loaded here.
                                     detail.Package=new Package 
                                     { 
                                     ID=Convert.ToInt32(subtable.Rows[i]["ItemID"])
                                     };
                                     result.OrderDetails.Add(detail);
                                 }
                                 else
                                 {
                                     OrderDetail detail = new OrderDetail 
                                     { 
                                     Amount=Convert.ToDecimal(subtable.Rows[i]["Amount"]), ID=Convert.ToInt64(subtable.Rows[i]["ID"]),
                                      IsPackage=false
                                     };
                                     // Only the ID of the test is filled, mirroring the package
                                     // branch.
                                     detail.Test=new Test 
                                     { 
                                     ID=Convert.ToInt32(subtable.Rows[i]["ItemID"])
                                     };
                                     result.OrderDetails.Add(detail);
                                 }
                             }
                         }

                     }
                     return new OrderResponseObject { ResponseCode = 0, ResponseMessage = "Success", Order = result };
                 }
                 throw new CustomException("No data found.");
             }
             catch (Exception)
             {
                 throw;
             }
         }

        /// <summary>
        /// Lists orders that are not rejected for one area, using the same column mapping as the
        /// other list methods.
        /// </summary>
        public OrderResponseObject GetOrdersByArea(int area)
         {
             try
             {
                 SqlCommand cmd = new SqlCommand("SELECT ID, ORDERDATE, USERID, USERNAME, AREAID, AREANAME, ORDERAMOUNT, ISORDERCOMPLETED, ADDRESS1, ADDRESS2, PAYMENTMODE FROM VIEW_ORDERS WHERE AREAID=@AID AND ISREJECTED=0", clsql.Connection);
                 cmd.Parameters.AddWithValue("@AID", area);

                 DataTable dt = clsql.DisplayData(cmd);
                 if (clsql.IsSuccess)
                 {
                     List<Order> result = dt.AsEnumerable().Select(dr => new Order
                     {
                         ID = Convert.ToInt32(dr["ID"]),
                         Address1 = Convert.ToString(dr["Address1"]),
                         Address2 = Convert.ToString(dr["Address2"]),
                         Area = new Area
                         {
                             ID = Convert.ToInt32(dr["AreaID"]),
                             AreaName = Convert.ToString(dr["AreaName"])
                         },
                         IsOrderCompleted = Convert.ToBoolean(dr["IsOrderCompleted"]),
                         OrderAmount = Convert.ToDecimal(dr["OrderAmount"]),
                         OrderDate = Convert.ToDateTime(dr["OrderDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                         PaymentMode = Convert.ToString(dr["PaymentMode"]),
                         User = new User
                         {
                             ID = Convert.ToInt64(dr["UserID"]),
                             Name = Convert.ToString(dr["UserName"])
                         }
                     }).ToList();

                     return new OrderResponseObject { ResponseCode = 0, ResponseMessage = "Success", Orders = result };
                 }
                 throw new CustomException("No data found.");
             }
             catch (Exception)
             {
                
                 throw;
             }
         }
        }
}
