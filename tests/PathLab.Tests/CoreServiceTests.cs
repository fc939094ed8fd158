/*
 * Checks the service's general endpoints end to end: the caller's address, lookup lists, areas by
 * district, notifications and report listings. Each test seeds rows straight into the database
 * through the shared fixture's Insert, calls the endpoint over HTTP with Get or Post, and compares
 * the decoded response with what was seeded. The database is not emptied between tests. So
 * assertions pick out rows by seeded IDs, or use values that earlier tests cannot have used, such
 * as a fresh mobile from NewMobile.
 */
using System;
using System.Linq;
using CalmeRex.PathLab.DTO;
using Xunit;
using static CalmeRex.PathLab.Tests.ServiceFixture;

namespace CalmeRex.PathLab.Tests
{
    /// <summary>
    /// Joining the "Service" collection shares one running service with the other test classes, and
    /// xUnit runs the collection's tests one at a time rather than in parallel.
    /// </summary>
    [Collection("Service")]
    public class CoreServiceTests
    {
        [Fact]
        public void GetIPAddress_AnswersTheCallersAddress()
        {
            // The fixture calls from the same machine, so the service sees the loopback address,
            // which is also the IP the fixture registers for the API account.
            Assert.Equal("127.0.0.1", Get<string>("GetIPAddress"));
        }

        [Fact]
        public void GetLookupValue_AnswersTheListsItemsInOrderWithoutDeletedOnesAndNothingForAnUnknownList()
        {
            Insert("INSERT INTO COMMONLOOKUP(LUTID, LUTCODE, LUTDESCRIPTION, ORDERING) VALUES('GENDER', 'F', 'Female', 2)");
            Insert("INSERT INTO COMMONLOOKUP(LUTID, LUTCODE, LUTDESCRIPTION, ORDERING) VALUES('GENDER', 'M', 'Male', 1)");
            // The deleted row has the lowest ORDERING, so it would come first if deleted items
            // were not dropped; M (1) before F (2) shows sorting by ORDERING rather than by insert
            // order.
            Insert("INSERT INTO COMMONLOOKUP(LUTID, LUTCODE, LUTDESCRIPTION, ORDERING, ISDELETED) VALUES('GENDER', 'X', 'Old', 0, 1)");

            ResponseObject response = Get<ResponseObject>("GetLookupValue/" + Account + "/GENDER");

            Assert.Equal(0, response.ResponseCode);
            Assert.Equal(new[] { "M", "F" }, response.LookupItems.Select(i => i.LutCode));

            ResponseObject empty = Get<ResponseObject>("GetLookupValue/" + Account + "/NOSUCHLIST");
            // An unknown list is answered with code 2 and a message rather than with an empty
            // success.
            Assert.Equal(2, empty.ResponseCode);
            Assert.Equal("No data found.", empty.ResponseMessage);
        }

        [Fact]
        public void GetAreaByDistrict_AnswersTheDistrictsAreas()
        {
            Insert("INSERT INTO AREAS(DISTRICTID, AREANAME) VALUES(71, 'Salt Lake')");
            // The district 72 row makes the assertion show filtering by district, not just a list
            // of every area.
            Insert("INSERT INTO AREAS(DISTRICTID, AREANAME) VALUES(72, 'Howrah')");

            AreaResponseObject response = Get<AreaResponseObject>("GetAreaByDistrict/" + Account + "/71");

            Assert.Equal(0, response.ResponseCode);
            Assert.Equal(new[] { "Salt Lake" }, response.AreaList.Select(a => a.AreaName));
        }

        [Fact]
        public void GetAreaByDistrict_RefusesABadIDAndFindsNothingInAnEmptyDistrict()
        {
            AreaResponseObject bad = Get<AreaResponseObject>("GetAreaByDistrict/" + Account + "/abc");
            // A non-numeric ID and a district taken to have no areas both give code 2, but with
            // different messages.
            AreaResponseObject empty = Get<AreaResponseObject>("GetAreaByDistrict/" + Account + "/999");

            Assert.Equal(2, bad.ResponseCode);
            Assert.Equal("Invalid District ID.", bad.ResponseMessage);
            Assert.Equal(2, empty.ResponseCode);
            Assert.Equal("No data found.", empty.ResponseMessage);
        }

        [Fact]
        public void SendNotification_StoresItAndSendsItBySMS()
        {
            string mobile = NewMobile();
            NotificationItemResponseObject response = Post<NotificationItemResponseObject>("SendNotification", new NotificationItemRequestObject(ApiUser, ApiKey, IP)
            {
                Notification = new NotificationItem { Name = "Asha", Mobile = mobile, Message = "Your report is ready." }
            });

            Assert.Equal(0, response.ResponseCode);
            // The returned notification ID is used to read the stored row back, showing the
            // message was saved as well as sent.
            Assert.Equal("Your report is ready.", Scalar("SELECT MESSAGE FROM NOTIFICATIONS WHERE ID=" + response.Notification.ID));
            Assert.False(string.IsNullOrEmpty(response.Notification.CreatedOn));
            // Sent messages are listed as "mobile: text", and the fresh mobile ties this line to
            // this test alone.
            Assert.Contains(mobile + ": Your report is ready.", SentSMS());
        }

        [Fact]
        public void SendNotification_AnswersADatabaseFaultWithCode1AndSendsNothing()
        {
            string mobile = NewMobile();
            // A null Message makes storing fail; code 1 with no SMS to the fresh mobile shows that
            // nothing is sent when the store fails.
            NotificationItemResponseObject response = Post<NotificationItemResponseObject>("SendNotification", new NotificationItemRequestObject(ApiUser, ApiKey, IP)
            {
                Notification = new NotificationItem { Name = "Asha", Mobile = mobile, Message = null }
            });

            Assert.Equal(1, response.ResponseCode);
            Assert.DoesNotContain(mobile, SentSMS());
        }

        /// <summary>
        /// Inserts an order for the user with area 0, amount 100 and payment mode COD, then one
        /// report for it pointing at cbc.pdf; returns the order's ID, not the report's.
        /// </summary>
        private static int AddReport(int user)
        {
            int order = Insert("INSERT INTO ORDERS(ORDERDATE, USERID, AREAID, ORDERAMOUNT, PAYMENTMODE) VALUES(GETDATE(), " + user + ", 0, 100, 'COD')");
            Insert("INSERT INTO REPORTS(ORDERID, FILEPATH) VALUES(" + order + ", 'cbc.pdf')");
            return order;
        }

        [Fact]
        public void GetReportsByOrder_AnswersTheOrdersReportsWithLinksUnderServiceURL()
        {
            int order = AddReport(0);

            PathReportItemResponseObject response = Get<PathReportItemResponseObject>("GetReportsByOrder/" + Account + "/" + order);

            Assert.Equal(0, response.ResponseCode);
            // The stored FILEPATH holds only the file name, and the answer prefixes it with
            // ServiceURL and the Contents/PathReports folder, so cbc.pdf becomes ServiceURL +
            // "/Contents/PathReports/cbc.pdf".
            Assert.Equal(ServiceURL + "/Contents/PathReports/cbc.pdf", response.Reports.Single().FilePath);
            Assert.Equal(order, response.Reports.Single().Order.ID);
        }

        [Fact]
        public void GetReportsByUser_AnswersTheReportsOfTheUsersOrders()
        {
            // A fresh user keeps reports seeded by earlier tests out of the result.
            int user = AddUser();
            int first = AddReport(user), second = AddReport(user);

            PathReportItemResponseObject response = Get<PathReportItemResponseObject>("GetReportsByUser/" + Account + "/" + user);

            Assert.Equal(0, response.ResponseCode);
            // Reports come back in the order their orders were added, first then second.
            Assert.Equal(new long[] { first, second }, response.Reports.Select(r => r.Order.ID));
        }
    }
}
