/*
 * Reads report records joined with their orders and returns them as PathReportItem lists, either
 * for one order or for all orders of one user. Both methods run the same REPORTS/ORDERS join with
 * NOLOCK hints and map rows the same way, differing only in the column they filter on. Stored file
 * names become URLs by prefixing the ServiceURL app setting, and dates become dd-MM-yyyy strings.
 * A false IsSuccess raises a CustomException instead of returning an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.DAL
{
    public class PathReportDAL
    {
        /// <summary>
        /// Both methods share this one ClassSQL, along with its Connection and IsSuccess.
        /// </summary>
        ClassSQL clsql = new ClassSQL();

        public PathReportItemResponseObject GetReportsByOrder(long orderID)
        {
            try
            {
                // The inner JOIN drops any report whose ORDERID has no matching ORDERS row. NOLOCK
                // lets the read include uncommitted rows.
                SqlCommand cmd = new SqlCommand("SELECT R.ID, R.FILEPATH, R.UPLOADEDON, O.ID AS ORDERID, O.ORDERDATE FROM REPORTS R WITH(NOLOCK) JOIN ORDERS O WITH(NOLOCK) ON R.ORDERID = O.ID WHERE R.ORDERID=@OID", clsql.Connection);
                cmd.Parameters.AddWithValue("@OID", orderID);

                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    List<PathReportItem> lstPathReports = (from dr in dt.AsEnumerable()
                                                           select new PathReportItem
                                                           {
                                                               // If ServiceURL is S and FILEPATH is r1.pdf,
                                                               // FilePath becomes S/Contents/PathReports/r1.pdf. A
                                                               // missing ServiceURL key gives null, which
                                                               // concatenation treats as empty, leaving
                                                               // /Contents/PathReports/r1.pdf.
                                                               ID = Convert.ToInt64(dr["ID"]),
                                                               FilePath = System.Configuration.ConfigurationManager.AppSettings["ServiceURL"] + "/Contents/PathReports/" + Convert.ToString(dr["FILEPATH"]),
                                                               UploadedOn = Convert.ToDateTime(dr["UPLOADEDON"]).ToString("dd-MM-yyyy"),
                                                               Order = new Order()
                                                               {
                                                                   ID = Convert.ToInt64(dr["ORDERID"]),
                                                                   OrderDate = Convert.ToDateTime(dr["ORDERDATE"]).ToString("dd-MM-yyyy")
                                                               }
                                                           }).ToList();

                    return new PathReportItemResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        Reports = lstPathReports
                    };
                }
                else
                {
                    throw new CustomException("No data found.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like GetReportsByOrder but filters on the order's USERID, so a user with several
        /// orders gets the reports for all of them in one list, each tagged with its own Order ID
        /// and date.
        /// </summary>
        public PathReportItemResponseObject GetReportsByUser(long userID)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT R.ID, R.FILEPATH, R.UPLOADEDON, O.ID AS ORDERID, O.ORDERDATE FROM REPORTS R WITH(NOLOCK) JOIN ORDERS O WITH(NOLOCK) ON R.ORDERID = O.ID WHERE O.USERID=@UID", clsql.Connection);
                cmd.Parameters.AddWithValue("@UID", userID);
                DataTable dt = clsql.DisplayData(cmd);

                if (clsql.IsSuccess)
                {
                    List<PathReportItem> lstPathReports = (from dr in dt.AsEnumerable()
                                                           select new PathReportItem
                                                           {
                                                               ID = Convert.ToInt64(dr["ID"]),
                                                               FilePath = System.Configuration.ConfigurationManager.AppSettings["ServiceURL"] + "/Contents/PathReports/" + Convert.ToString(dr["FILEPATH"]),
                                                               UploadedOn = Convert.ToDateTime(dr["UPLOADEDON"]).ToString("dd-MM-yyyy"),
                                                               Order = new Order()
                                                               {
                                                                   ID = Convert.ToInt64(dr["ORDERID"]),
                                                                   OrderDate = Convert.ToDateTime(dr["ORDERDATE"]).ToString("dd-MM-yyyy")
                                                               }
                                                           }).ToList();

                    return new PathReportItemResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        Reports = lstPathReports
                    };
                }
                else
                {
                    // A user with no reports, or one whose reports lack matching orders, ends up
                    // here if the data layer reports the empty result as a failure.
                    throw new CustomException("No data found.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
