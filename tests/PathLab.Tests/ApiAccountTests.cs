using System;
using CalmeRex.PathLab.DTO;
using Xunit;
using static CalmeRex.PathLab.Tests.ServiceFixture;

namespace CalmeRex.PathLab.Tests
{
    /// <summary>
    /// The API account check that every operation but GetIPAddress passes first.
    /// </summary>
    [Collection("Service")]
    public class ApiAccountTests
    {
        /// <summary>
        /// Every call sends the user and key as path segments, so neither may contain a slash.
        /// </summary>
        private static TestResponseObject GetAllTests(string user, string key)
        {
            return Get<TestResponseObject>("GetAllTests/" + user + "/" + key);
        }

        /// <summary>
        /// Every account added here gets the API key 'key'. The last three arguments are written
        /// into the row as given, with 0 or 1 as the flags.
        /// </summary>
        private static void AddAccount(string user, string ip, int bypassIP, int usageLimit, int isActive)
        {
            Insert("INSERT INTO SERVICEAPI(USERID, APIKEY, IPADDRESS, BYPASSIP, USAGELIMIT, ISACTIVE) VALUES('" + user + "', 'key', '" + ip + "', " + bypassIP + ", " + usageLimit + ", " + isActive + ")");
        }

        [Fact]
        public void AnUnknownKeyIsRefused()
        {
            TestResponseObject response = GetAllTests(ApiUser, "wrong-key");

            // Code 2 is the refusal code. A wrong key gets the same message as an inactive
            // account.
            Assert.Equal(2, response.ResponseCode);
            Assert.Equal("Invalid API. This API is not active.", response.ResponseMessage);
        }

        [Fact]
        public void AnInactiveAccountIsRefused()
        {
            // The address matches the caller and there is no limit, so only the inactive flag can
            // cause the refusal.
            AddAccount("inactive", IP, 0, 0, 0);

            Assert.Equal("Invalid API. This API is not active.", GetAllTests("inactive", "key").ResponseMessage);
        }

        [Fact]
        public void ACallFromAnotherIPIsRefusedUnlessTheAccountBypassesTheCheck()
        {
            // Both accounts are tied to an address other than the caller's and differ only in
            // BYPASSIP. The second one passing therefore shows that the flag alone lets it
            // through.
            AddAccount("elsewhere", "10.20.30.40", 0, 0, 1);
            AddAccount("anywhere", "10.20.30.40", 1, 0, 1);

            Assert.Equal("Invalid API Call. API Call is not allowed in this connection.", GetAllTests("elsewhere", "key").ResponseMessage);
            Assert.NotEqual(2, GetAllTests("anywhere", "key").ResponseCode);
        }

        [Fact]
        public void EachAcceptedCallCountsAndTheLimitBites()
        {
            // With a limit of 2, the first two calls pass and the third is refused. The count
            // stays at 2, so a refused call is not counted.
            AddAccount("limited", IP, 0, 2, 1);

            Assert.NotEqual(2, GetAllTests("limited", "key").ResponseCode);
            Assert.NotEqual(2, GetAllTests("limited", "key").ResponseCode);
            TestResponseObject refused = GetAllTests("limited", "key");

            Assert.Equal("You have exhausted your Quota. Please contact Administrator.", refused.ResponseMessage);
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT USAGECOUNT FROM SERVICEAPI WHERE USERID='limited'")));
        }
    }
}
