/*
 * Reads lab test rows from the TESTS table and turns them into Test objects wrapped in a
 * TestResponseObject. Each method builds a SqlCommand on the shared ClassSQL connection, runs it
 * through DisplayData, and then checks clsql.IsSuccess to choose between mapping the rows and
 * throwing a CustomException with "No data found.". All three methods select the same twelve
 * columns and map them to Test in the same way; they differ only in the WHERE and ORDER BY clauses
 * and in whether one Test or a list is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.DAL
{
    public class TestDAL
    {
        /// <summary>
        /// One ClassSQL per TestDAL instance; every method reads IsSuccess from it straight after
        /// its own query, so that flag reflects the latest call made on this instance.
        /// </summary>
        ClassSQL clsql = new ClassSQL();
        public TestResponseObject GetAllTests()
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, CODE, TESTNAME, DESCRIPTION, PRETESTINFO, RATE, DISCOUNT, CREATEDON, ISVISIBLE, REPORTDELIVERYTIMELINE, STORAGEGUIDELINE, KEYWORD FROM TESTS", clsql.Connection);
                DataTable dtResult = clsql.DisplayData(cmd);

                // An unsuccessful read never comes back as a response object: it reaches callers
                // as a CustomException, so every response returned here carries ResponseCode 0.
                if (clsql.IsSuccess)
                {
                    // Lookups such as dr["CreatedOn"] find the upper-case CREATEDON column because
                    // DataRow name lookup falls back to case-insensitive matching.
                    // Convert.ToString turns a DBNull into an empty string, while Convert.ToInt32,
                    // ToDecimal, ToBoolean and ToDateTime throw on DBNull, so ID, RATE, DISCOUNT,
                    // ISVISIBLE and CREATEDON must hold values. CreatedOn is handed to callers as
                    // dd-MM-yyyy text, not as a DateTime.
                    List<Test> tests = dtResult.AsEnumerable().Select(dr => new Test
                    {
                        ID = Convert.ToInt32(dr["ID"]),
                        CreatedOn = Convert.ToDateTime(dr["CreatedOn"]).ToString("dd-MM-yyyy"),
                        Description = Convert.ToString(dr["Description"]),
                        Discount = Convert.ToDecimal(dr["Discount"]),
                        IsVisible = Convert.ToBoolean(dr["IsVisible"]),
                        Keyword = Convert.ToString(dr["Keyword"]),
                        Rate = Convert.ToDecimal(dr["Rate"]),
                        PreTestInfo = Convert.ToString(dr["PreTestInfo"]),
                        Code = Convert.ToString(dr["Code"]),
                        Name = Convert.ToString(dr["TestName"]),
                        ReportDeliveryTimeline = Convert.ToString(dr["ReportDeliveryTimeline"]),
                        StorageGuideline = Convert.ToString(dr["StorageGuideline"]),
                    }).ToList();

                    return new TestResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        Tests = tests
                    };
                }
                else
                {
                    throw new CustomException("No data found.");
                }

            }
            catch (Exception)
            {
                // Rethrows unchanged with the stack trace kept, so CustomException, SqlException
                // and conversion errors all pass through to the caller as they were raised.
                throw;
            }
        }

        /// <summary>
        /// Returns every test except testToIgnore, in a new order on each call because ORDER BY
        /// NEWID() sorts by a fresh GUID per row; the query has no row limit, so all other tests
        /// come back.
        /// </summary>
        public TestResponseObject GetRandomTestsForSidebar(long testToIgnore)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, CODE, TESTNAME, DESCRIPTION, PRETESTINFO, RATE, DISCOUNT, CREATEDON, ISVISIBLE, REPORTDELIVERYTIMELINE, STORAGEGUIDELINE, KEYWORD FROM TESTS WHERE ID!=@TID ORDER BY NEWID()", clsql.Connection);
                // testToIgnore is compared with the ID column; a value that matches no test
                // excludes nothing and the whole table is returned shuffled.
                cmd.Parameters.AddWithValue("@TID", testToIgnore);
                DataTable dtResult = clsql.DisplayData(cmd);

                if (clsql.IsSuccess)
                {
                    List<Test> tests = dtResult.AsEnumerable().Select(dr => new Test
                    {
                        ID = Convert.ToInt32(dr["ID"]),
                        CreatedOn = Convert.ToDateTime(dr["CreatedOn"]).ToString("dd-MM-yyyy"),
                        Description = Convert.ToString(dr["Description"]),
                        Discount = Convert.ToDecimal(dr["Discount"]),
                        IsVisible = Convert.ToBoolean(dr["IsVisible"]),
                        Keyword = Convert.ToString(dr["Keyword"]),
                        Rate = Convert.ToDecimal(dr["Rate"]),
                        PreTestInfo = Convert.ToString(dr["PreTestInfo"]),
                        Code = Convert.ToString(dr["Code"]),
                        Name = Convert.ToString(dr["TestName"]),
                        ReportDeliveryTimeline = Convert.ToString(dr["ReportDeliveryTimeline"]),
                        StorageGuideline = Convert.ToString(dr["StorageGuideline"]),
                    }).ToList();

                    return new TestResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        Tests = tests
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
        /// Looks up the test whose ID equals testID and puts it in the response's Test property
        /// rather than the Tests list used by the other two methods.
        /// </summary>
        public TestResponseObject GetTestByID(int testID)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, CODE, TESTNAME, DESCRIPTION, PRETESTINFO, RATE, DISCOUNT, CREATEDON, ISVISIBLE, REPORTDELIVERYTIMELINE, STORAGEGUIDELINE, KEYWORD FROM TESTS WHERE ID=@ID", clsql.Connection);
                cmd.Parameters.AddWithValue("@ID", testID);
                DataTable dtResult = clsql.DisplayData(cmd);

                if (clsql.IsSuccess)
                {
                    // FirstOrDefault keeps only the first mapped row; the name is read through
                    // "TESTNAME" here, which resolves to the same column as "TestName" in the
                    // other methods because of the case-insensitive lookup.
                    Test test = dtResult.AsEnumerable().Select(dr => new Test
                    {
                        ID = Convert.ToInt32(dr["ID"]),
                        CreatedOn = Convert.ToDateTime(dr["CreatedOn"]).ToString("dd-MM-yyyy"),
                        Description = Convert.ToString(dr["Description"]),
                        Discount = Convert.ToDecimal(dr["Discount"]),
                        IsVisible = Convert.ToBoolean(dr["IsVisible"]),
                        Keyword = Convert.ToString(dr["Keyword"]),
                        Name = Convert.ToString(dr["TESTNAME"]),
                        Rate = Convert.ToDecimal(dr["Rate"]),
                        PreTestInfo = Convert.ToString(dr["PreTestInfo"]),
                        Code = Convert.ToString(dr["Code"]),
                        ReportDeliveryTimeline = Convert.ToString(dr["ReportDeliveryTimeline"]),
                        StorageGuideline = Convert.ToString(dr["StorageGuideline"]),
                    }).FirstOrDefault();

                    return new TestResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        Test = test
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


    }
}
