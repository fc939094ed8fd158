/*
 * Reads and writes lab test packages and the links between packages and tests, using the one
 * ClassSQL instance held by each PackageDAL. Every method builds a parameterized SqlCommand on
 * clsql.Connection, passes it to DisplayData or InsertData, and then branches on clsql.IsSuccess,
 * reading that flag right after the call it refers to. Reads turn each DataRow into a Package or
 * Test DTO and wrap the result in a PackageResponseObject with ResponseCode 0. Failures reach the
 * caller as a CustomException or as the exception the data layer raised, never as a nonzero
 * response code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.DAL
{
    public class PackageDAL
    {
        /// <summary>
        /// Every method reuses this one ClassSQL, so its Connection and IsSuccess are shared by all
        /// calls made on the same PackageDAL object.
        /// </summary>
        ClassSQL clsql = new ClassSQL();

        /// <summary>
        /// Inserts one PACKAGES row built from request.Package. The response carries only a code
        /// and a message, not the new row's ID, so linking tests through PackageTestMapping needs
        /// that ID from somewhere else.
        /// </summary>
        public PackageResponseObject AddPackages(PackageRequestObject request)
        {
            try
            {
                // ID is not in the column list, so the database supplies it. The nine values are
                // bound as parameters rather than spliced into the SQL text.
                SqlCommand cmd = new SqlCommand("INSERT INTO PACKAGES(PACKAGENAME, DESCRIPTION, LONGDESCRIPTION, RATE, DISCOUNT, ISVISIBLE, CREATEDON, KEYWORD, ISFEATUREDITEM) VALUES(@PNAME, @DESC, @LDESC, @RATE, @DISC, @ISVIS, @CON, @KEY, @ISF)", clsql.Connection);
                cmd.Parameters.AddWithValue("@PNAME", request.Package.Name);
                // Null or empty optional text (DESC here, and likewise LDESC and KEY) is stored as
                // SQL NULL rather than as an empty string. The getters read NULL back through
                // Convert.ToString as an empty string, so an empty value survives the round trip
                // unchanged.
                cmd.Parameters.AddWithValue("@DESC", (!string.IsNullOrEmpty(request.Package.Description) ? (object)request.Package.Description : DBNull.Value));
                cmd.Parameters.AddWithValue("@LDESC", (!string.IsNullOrEmpty(request.Package.LongDescription) ? (object)request.Package.LongDescription : DBNull.Value));
                cmd.Parameters.AddWithValue("@RATE", request.Package.Rate);
                cmd.Parameters.AddWithValue("@DISC", request.Package.Discount);
                cmd.Parameters.AddWithValue("@ISVIS", request.Package.IsVisible);
                // CreatedOn is taken from clsql.GetIndianStandardTime() on the application side,
                // not from the database clock.
                cmd.Parameters.AddWithValue("@CON", clsql.GetIndianStandardTime());
                cmd.Parameters.AddWithValue("@KEY", (!string.IsNullOrEmpty(request.Package.Keyword) ? (object)request.Package.Keyword : DBNull.Value));
                cmd.Parameters.AddWithValue("@ISF", request.Package.IsFeaturedPackage);
                clsql.InsertData(cmd);
                // A false IsSuccess after the insert becomes a CustomException, so this method
                // never returns a failure code.
                if (clsql.IsSuccess)
                {
                    return new PackageResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Package created successfully. Please link tests with this package by clicking Plus (+) button below."
                    };
                }
                else
                {
                    throw new CustomException("Internal error occurred. Unable to add.");
                }
            }
            catch (Exception)
            {
                // throw; rethrows the same exception object with its original stack trace. Every
                // method in this file ends with this same catch.
                throw;
            }
        }

        /// <summary>
        /// Links each test in request.Package.Tests to the package. It first confirms that the
        /// package exists, then skips any package/test pair that is already mapped, so calling it
        /// again adds no duplicate rows. An empty Tests list returns Success after only the
        /// existence check, and a null list makes foreach throw a NullReferenceException, which is
        /// rethrown.
        /// </summary>
        public PackageResponseObject PackageTestMapping(PackageRequestObject request)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT 1 FROM PACKAGES WHERE ID=@PKG", clsql.Connection);
                cmd.Parameters.AddWithValue("@PKG", request.Package.ID);
                // The code takes a false IsSuccess after this SELECT to mean that no PACKAGES row
                // has this ID.
                clsql.DisplayData(cmd);
                if (!clsql.IsSuccess)
                {
                    throw new CustomException("Invalid Package ID.");
                }

                // Tests are handled one at a time, each with its own lookup and insert.
                foreach (Test t in request.Package.Tests)
                {
                    try
                    {
                        // Each statement gets a new SqlCommand so that its parameter list starts
                        // empty instead of carrying @PKG and @TEST over from the previous command.
                        cmd = new SqlCommand("SELECT 1 FROM PACKAGETESTSMAPPING WHERE PACKAGE=@PKG AND TEST=@TEST", clsql.Connection);
                        cmd.Parameters.AddWithValue("@PKG", request.Package.ID);
                        cmd.Parameters.AddWithValue("@TEST", t.ID);
                        clsql.DisplayData(cmd);
                        //if test is already linked to package skip the current iteration.
                        if (clsql.IsSuccess)
                        {
                            continue;
                        }

                        // The connection may be closed here, for example after the previous
                        // iteration's finally block, so it is reopened only when its state is
                        // Closed.
                        if (clsql.Connection.State == ConnectionState.Closed)
                        {
                            clsql.Connection.Open();
                        }
                        cmd = new SqlCommand("INSERT INTO PACKAGETESTSMAPPING(PACKAGE, TEST) VALUES(@PKG, @TEST)", clsql.Connection);
                        cmd.Parameters.AddWithValue("@PKG", request.Package.ID);
                        cmd.Parameters.AddWithValue("@TEST", t.ID);
                        clsql.InsertData(cmd);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        // Runs after every test, including the continue path, because continue
                        // inside try still passes through finally. The state check before the next
                        // insert reopens the connection.
                        clsql.Connection.Close();
                    }
                }

                // Success is returned once every test has been skipped or inserted; the loop does
                // not read IsSuccess after InsertData.
                return new PackageResponseObject
                {
                    ResponseCode = 0,
                    ResponseMessage = "Success"
                };
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns every package, visible or hidden, because no ISVISIBLE filter is applied.
        /// </summary>
        public PackageResponseObject GetAllPackages()
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, PACKAGENAME, DESCRIPTION, RATE, DISCOUNT, ISVISIBLE, CREATEDON, KEYWORD, LONGDESCRIPTION, ISFEATUREDITEM FROM PACKAGES", clsql.Connection);
                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    // Each DataRow becomes a Package. Nullable text columns come back as empty
                    // strings through Convert.ToString, while a NULL in Rate, Discount, IsVisible,
                    // CreatedOn or IsFeaturedItem makes its Convert call throw
                    // InvalidCastException.
                    List<Package> objPackages = (from dr in dt.AsEnumerable()
                                                 select new Package
                                                 {
                                                     // DataRow lookup by column name falls back to a
                                                     // case-insensitive match, so "CreatedOn" finds
                                                     // CREATEDON. CreatedOn is formatted as a dd-MM-yyyy
                                                     // string, which drops the time of day and gives
                                                     // callers text rather than a DateTime.
                                                     ID = Convert.ToInt32(dr["ID"]),
                                                     CreatedOn = Convert.ToDateTime(dr["CreatedOn"]).ToString("dd-MM-yyyy"),
                                                     Description = Convert.ToString(dr["Description"]),
                                                     Discount = Convert.ToDecimal(dr["Discount"]),
                                                     IsVisible = Convert.ToBoolean(dr["IsVisible"]),
                                                     Keyword = Convert.ToString(dr["Keyword"]),
                                                     Name = Convert.ToString(dr["PackageName"]),
                                                     Rate = Convert.ToDecimal(dr["Rate"]),
                                                     IsFeaturedPackage = Convert.ToBoolean(dr["IsFeaturedItem"]),
                                                     LongDescription = Convert.ToString(dr["LongDescription"])
                                                 }).ToList();

                    return new PackageResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        Packages = objPackages
                    };
                }
                else
                {
                    // Any false IsSuccess, whatever its cause, is reported as "No data found."
                    throw new CustomException("No data found.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same mapping as GetAllPackages, restricted to ISFEATUREDITEM=1. That column is
        /// left out of the SELECT, and IsFeaturedPackage is set to true, which the WHERE clause
        /// guarantees for every row.
        /// </summary>
        public PackageResponseObject GetFeaturedPackages()
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, PACKAGENAME, DESCRIPTION, RATE, DISCOUNT, ISVISIBLE, CREATEDON, KEYWORD, LONGDESCRIPTION FROM PACKAGES WHERE ISFEATUREDITEM=1", clsql.Connection);
                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    List<Package> objPackages = (from dr in dt.AsEnumerable()
                                                 select new Package
                                                 {
                                                     ID = Convert.ToInt32(dr["ID"]),
                                                     CreatedOn = Convert.ToDateTime(dr["CreatedOn"]).ToString("dd-MM-yyyy"),
                                                     Description = Convert.ToString(dr["Description"]),
                                                     Discount = Convert.ToDecimal(dr["Discount"]),
                                                     IsVisible = Convert.ToBoolean(dr["IsVisible"]),
                                                     Keyword = Convert.ToString(dr["Keyword"]),
                                                     Name = Convert.ToString(dr["PackageName"]),
                                                     Rate = Convert.ToDecimal(dr["Rate"]),
                                                     IsFeaturedPackage = true,
                                                     LongDescription = Convert.ToString(dr["LongDescription"])
                                                 }).ToList();

                    return new PackageResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        Packages = objPackages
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
        /// Returns up to five packages other than packageToIgnore, in random order. ORDER BY
        /// NEWID() gives a fresh random order on each call, so the same table can yield different
        /// picks.
        /// </summary>
        public PackageResponseObject GetRandomPackagesForSidebar(int packageToIgnore)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT TOP 5 ID, PACKAGENAME, DESCRIPTION, RATE, DISCOUNT, ISVISIBLE, CREATEDON, KEYWORD, ISFEATUREDITEM, LONGDESCRIPTION FROM PACKAGES WHERE ID!=@PID ORDER BY NEWID()", clsql.Connection);
                // With three packages and packageToIgnore equal to one of them, two rows come
                // back. An ID that matches no package excludes nothing, so five rows come back if
                // at least five exist.
                cmd.Parameters.AddWithValue("@PID", packageToIgnore);
                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    List<Package> objPackages = (from dr in dt.AsEnumerable()
                                                 select new Package
                                                 {
                                                     ID = Convert.ToInt32(dr["ID"]),
                                                     CreatedOn = Convert.ToDateTime(dr["CreatedOn"]).ToString("dd-MM-yyyy"),
                                                     Description = Convert.ToString(dr["Description"]),
                                                     Discount = Convert.ToDecimal(dr["Discount"]),
                                                     IsVisible = Convert.ToBoolean(dr["IsVisible"]),
                                                     Keyword = Convert.ToString(dr["Keyword"]),
                                                     Name = Convert.ToString(dr["PackageName"]),
                                                     Rate = Convert.ToDecimal(dr["Rate"]),
                                                     IsFeaturedPackage = Convert.ToBoolean(dr["IsFeaturedItem"]),
                                                     LongDescription = Convert.ToString(dr["LongDescription"])
                                                 }).ToList();

                    return new PackageResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        Packages = objPackages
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
        /// Loads one package with its first query and the tests linked to it with a second query,
        /// which depends on objPackage.ID from the first. If the test query reports failure, the
        /// package is still returned, with Tests not assigned here.
        /// </summary>
        public PackageResponseObject GetPackageByID(int packageid)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, PACKAGENAME, DESCRIPTION, RATE, DISCOUNT, ISVISIBLE, CREATEDON, KEYWORD, ISFEATUREDITEM, LONGDESCRIPTION FROM PACKAGES WHERE ID=@ID", clsql.Connection);
                cmd.Parameters.AddWithValue("@ID", packageid);
                DataTable dt = clsql.DisplayData(cmd);

                if (clsql.IsSuccess)
                {
                    // ID selects at most one row, and FirstOrDefault takes it.
                    Package objPackage = (from dr in dt.AsEnumerable()
                                                 select new Package
                                                 {
                                                     ID = Convert.ToInt32(dr["ID"]),
                                                     CreatedOn = Convert.ToDateTime(dr["CreatedOn"]).ToString("dd-MM-yyyy"),
                                                     Description = Convert.ToString(dr["Description"]),
                                                     Discount = Convert.ToDecimal(dr["Discount"]),
                                                     IsVisible = Convert.ToBoolean(dr["IsVisible"]),
                                                     Keyword = Convert.ToString(dr["Keyword"]),
                                                     Name = Convert.ToString(dr["PackageName"]),
                                                     Rate = Convert.ToDecimal(dr["Rate"]),
                                                     IsFeaturedPackage = Convert.ToBoolean(dr["IsFeaturedItem"]),
                                                     LongDescription = Convert.ToString(dr["LongDescription"])
                                                 }).FirstOrDefault();

                    ////get the tests linked to the package
                    cmd = new SqlCommand("SELECT ID, CODE, TESTNAME, DESCRIPTION, PRETESTINFO, STORAGEGUIDELINE, RATE, DISCOUNT, REPORTDELIVERYTIMELINE, ISVISIBLE, CREATEDON, KEYWORD FROM TESTS WITH(NOLOCK) WHERE ID IN (SELECT TEST FROM PACKAGETESTSMAPPING WHERE PACKAGE=@PKG)", clsql.Connection);
                    // WITH(NOLOCK) reads TESTS without taking shared locks, so rows from
                    // uncommitted transactions can appear. The subquery picks tests by their
                    // PACKAGETESTSMAPPING rows for this package.
                    cmd.Parameters.AddWithValue("@PKG", objPackage.ID);
                    DataTable dtTests = clsql.DisplayData(cmd);

                    if (clsql.IsSuccess)
                    {
                        // Test.ID is read as a long, while Package.ID is read as an int. The
                        // test's Name comes from the TESTNAME column.
                        List<Test> objTests = (from dr in dtTests.AsEnumerable()
                                               select new Test
                                               {
                                                   ID = Convert.ToInt64(dr["ID"]),
                                                   Discount = Convert.ToDecimal(dr["Discount"]),
                                                   Description = Convert.ToString(dr["Description"]),
                                                   CreatedOn = Convert.ToDateTime(dr["CreatedOn"]).ToString("dd-MM-yyyy"),
                                                   Code = Convert.ToString(dr["Code"]),
                                                   IsVisible = Convert.ToBoolean(dr["IsVisible"]),
                                                   Keyword = Convert.ToString(dr["Keyword"]),
                                                   Name = Convert.ToString(dr["TESTNAME"]),
                                                   PreTestInfo = Convert.ToString(dr["PreTestInfo"]),
                                                   Rate = Convert.ToDecimal(dr["Rate"]),
                                                   ReportDeliveryTimeline = Convert.ToString(dr["ReportDeliveryTimeline"]),
                                                   StorageGuideline = Convert.ToString(dr["StorageGuideline"])
                                               }).ToList();

                        // Tests are attached only when the second query succeeded.
                        objPackage.Tests = objTests;
                    }

                    return new PackageResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        Package = objPackage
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
