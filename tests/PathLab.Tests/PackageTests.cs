/*
 * Checks packages, tests and the mappings between them. AddPackage and AddTest seed rows with
 * fixed rates directly in the database and return their IDs; the endpoints are then called and
 * their answers matched against those IDs. Earlier rows stay in the database, so list checks look
 * up the seeded IDs instead of counting the whole list. The exception is the sidebar tests, which
 * check size, exclusion and that repeated calls vary.
 */
using System;
using System.Linq;
using CalmeRex.PathLab.DTO;
using Xunit;
using static CalmeRex.PathLab.Tests.ServiceFixture;

namespace CalmeRex.PathLab.Tests
{
    [Collection("Service")]
    public class PackageTests
    {
        /// <summary>
        /// Inserts a visible package with rate 1200.50 and discount 100; featured goes into
        /// ISFEATUREDITEM, 1 for featured and 0 otherwise.
        /// </summary>
        private static int AddPackage(string name, int featured)
        {
            return Insert("INSERT INTO PACKAGES(PACKAGENAME, RATE, DISCOUNT, ISVISIBLE, CREATEDON, ISFEATUREDITEM) VALUES('" + name + "', 1200.50, 100, 1, GETDATE(), " + featured + ")");
        }

        /// <summary>
        /// The code is the upper-cased name, so "Vitamin D" gives "VITAMIN D", which GetTestByID
        /// checks; every seeded test has rate 250.75.
        /// </summary>
        private static int AddTest(string name)
        {
            return Insert("INSERT INTO TESTS(CODE, TESTNAME, RATE) VALUES('" + name.ToUpper() + "', '" + name + "', 250.75)");
        }

        [Fact]
        public void AddPackages_StoresThePackage()
        {
            PackageResponseObject response = Post<PackageResponseObject>("AddPackages", new PackageRequestObject(ApiUser, ApiKey, IP)
            {
                Package = new Package { Name = "Diabetes care", Description = "Sugar tests", Rate = 499.99m, Discount = 50, IsVisible = true }
            });

            Assert.Equal(0, response.ResponseCode);
            // The stored row is looked up by name, and its rate must keep both decimals.
            Assert.Equal(499.99m, Convert.ToDecimal(Scalar("SELECT RATE FROM PACKAGES WHERE PACKAGENAME='Diabetes care'")));
        }

        [Fact]
        public void PackageTestMapping_LinksEachTestOnce()
        {
            int package = AddPackage("Thyroid care", 0);
            Test t3 = new Test { ID = AddTest("T3") }, t4 = new Test { ID = AddTest("T4") };

            // t3 appears twice in the list, and this same request is posted twice below.
            PackageRequestObject request = new PackageRequestObject(ApiUser, ApiKey, IP) { Package = new Package { ID = package, Tests = new[] { t3, t4, t3 }.ToList() } };
            Assert.Equal(0, Post<PackageResponseObject>("PackageTestMapping", request).ResponseCode);
            Assert.Equal(0, Post<PackageResponseObject>("PackageTestMapping", request).ResponseCode);

            // Only two rows remain, so a duplicate within one request and a repeat of the whole
            // request are each stored once.
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM PACKAGETESTSMAPPING WHERE PACKAGE=" + package)));
        }

        [Fact]
        public void PackageTestMapping_RefusesAnUnknownPackage()
        {
            PackageResponseObject response = Post<PackageResponseObject>("PackageTestMapping", new PackageRequestObject(ApiUser, ApiKey, IP)
            {
                Package = new Package { ID = 99999, Tests = new[] { new Test { ID = 1 } }.ToList() }
            });

            // 99999 is taken to be an ID with no package, and the whole request is refused with
            // code 2.
            Assert.Equal(2, response.ResponseCode);
            Assert.Equal("Invalid Package ID.", response.ResponseMessage);
        }

        [Fact]
        public void GetAllPackages_AnswersEveryPackage()
        {
            int package = AddPackage("Lipid profile", 0);

            PackageResponseObject response = Get<PackageResponseObject>("GetAllPackages/" + Account);

            Assert.Equal(0, response.ResponseCode);
            Package found = response.Packages.Single(p => p.ID == package);
            Assert.Equal("Lipid profile", found.Name);
            // The rate comes back with its decimals, 1200.50, as seeded.
            Assert.Equal(1200.50m, found.Rate);
        }

        [Fact]
        public void GetFeaturedPackages_AnswersOnlyFeaturedOnes()
        {
            int featured = AddPackage("Senior citizen", 1), plain = AddPackage("Vitamin", 0);

            PackageResponseObject response = Get<PackageResponseObject>("GetFeaturedPackages/" + Account);

            Assert.Equal(0, response.ResponseCode);
            Assert.Contains(featured, response.Packages.Select(p => p.ID));
            Assert.DoesNotContain(plain, response.Packages.Select(p => p.ID));
        }

        [Fact]
        public void GetRandomPackagesForSidebar_AnswersUpToFiveOthersAtRandom()
        {
            int ignored = AddPackage("Sidebar", 0);
            // Five more packages besides the excluded one make sure at least five others exist.
            for (int i = 0; i < 5; i++)
            {
                AddPackage("Sidebar " + i, 0);
            }

            PackageResponseObject response = Get<PackageResponseObject>("GetRandomPackagesForSidebar/" + Account + "/" + ignored);

            Assert.Equal(0, response.ResponseCode);
            // Exactly five come back even when more packages exist, which shows the cap of five.
            Assert.Equal(5, response.Packages.Count);
            Assert.DoesNotContain(ignored, response.Packages.Select(p => p.ID));
            // Ten more calls are each joined into a comma-separated ID string; more than one
            // distinct string shows the selection or its order changes between calls.
            Assert.True(Enumerable.Range(0, 10).Select(i => string.Join(",", Get<PackageResponseObject>("GetRandomPackagesForSidebar/" + Account + "/" + ignored).Packages.Select(p => p.ID))).Distinct().Count() > 1);
        }

        [Fact]
        public void GetPackageByID_AnswersThePackageWithItsTests()
        {
            int package = AddPackage("Liver care", 0), test = AddTest("SGPT");
            // The mapping row is inserted directly, so this test depends only on GetPackageByID
            // and not on PackageTestMapping.
            Insert("INSERT INTO PACKAGETESTSMAPPING(PACKAGE, TEST) VALUES(" + package + ", " + test + ")");

            PackageResponseObject response = Get<PackageResponseObject>("GetPackageByID/" + Account + "/" + package);

            Assert.Equal(0, response.ResponseCode);
            Assert.Equal("Liver care", response.Package.Name);
            // The mapped tests come back under the package, with their names.
            Assert.Equal(new[] { "SGPT" }, response.Package.Tests.Select(t => t.Name));
        }

        [Fact]
        public void GetAllTests_AnswersEveryTest()
        {
            int test = AddTest("Haemoglobin");

            TestResponseObject response = Get<TestResponseObject>("GetAllTests/" + Account);

            Assert.Equal(0, response.ResponseCode);
            // The seeded rate of 250.75 comes back unchanged for the seeded test.
            Assert.Equal(250.75m, response.Tests.Single(t => t.ID == test).Rate);
        }

        [Fact]
        public void GetRandomTestsForSidebar_AnswersTheOtherTestsAtRandom()
        {
            // Five tests are seeded: ESR is the one to exclude, and CRP is one that must be
            // offered.
            int ignored = AddTest("ESR"), other = AddTest("CRP");
            AddTest("LFT");
            AddTest("KFT");
            AddTest("TSH");

            TestResponseObject response = Get<TestResponseObject>("GetRandomTestsForSidebar/" + Account + "/" + ignored);

            Assert.Equal(0, response.ResponseCode);
            Assert.Contains((long)other, response.Tests.Select(t => t.ID));
            Assert.DoesNotContain((long)ignored, response.Tests.Select(t => t.ID));
            Assert.True(Enumerable.Range(0, 10).Select(i => string.Join(",", Get<TestResponseObject>("GetRandomTestsForSidebar/" + Account + "/" + ignored).Tests.Select(t => t.ID))).Distinct().Count() > 1);
        }

        [Fact]
        public void GetTestByID_AnswersTheTest()
        {
            int test = AddTest("Vitamin D");

            TestResponseObject response = Get<TestResponseObject>("GetTestByID/" + Account + "/" + test);

            Assert.Equal(0, response.ResponseCode);
            // The code comes back upper-cased, as AddTest stored it.
            Assert.Equal("VITAMIN D", response.Test.Code);
        }
    }
}
