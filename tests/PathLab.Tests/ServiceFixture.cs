/*
 * Runs the service for the whole test collection and gives the tests the helpers they share.
 * Settings are read from the service's own App.config, found by walking up to the folder that
 * holds start.sh. So the tests use the same service URL, database and SMS gateway as the service.
 * The constructor runs start.sh, waits until the service answers and registers the API account
 * used in every request, and Dispose stops the script. Get and Post exchange JSON over HTTP, while
 * Scalar, Insert and AddUser act on the database directly.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using Xunit;

namespace CalmeRex.PathLab.Tests
{
    /// <summary>
    /// Starts the service with its stand-ins through start.sh, as the README does, and calls it over HTTP.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public static readonly string Root = FindRoot();
        public static readonly Configuration Config = ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(Root, "CoreService", "App.config") }, ConfigurationUserLevel.None);
        public static readonly string ServiceURL = Config.AppSettings.Settings["ServiceURL"].Value;
        public const string ApiUser = "tester", ApiKey = "test-key", IP = "127.0.0.1", Account = ApiUser + "/" + ApiKey;
        /// <summary>
        /// This counter backs NewMobile and is shared by all tests in the process.
        /// </summary>
        private static int mobiles;

        private readonly Process start;

        public ServiceFixture()
        {
            start = Process.Start(new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root, UseShellExecute = false });
            // Polls up to 120 times with 500 ms between tries, about a minute in all; only a
            // WebException counts as not ready yet.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    new WebClient().DownloadString(ServiceURL + "/GetIPAddress");
                    // The account is registered only once the service answers, and BYPASSIP 0
                    // binds it to the loopback IP, so requests must come from this machine.
                    Scalar("INSERT INTO SERVICEAPI(USERID, APIKEY, IPADDRESS, BYPASSIP, USAGELIMIT, ISACTIVE) VALUES('" + ApiUser + "', '" + ApiKey + "', '" + IP + "', 0, 0, 1)");
                    return;
                }
                catch (WebException)
                {
                    Thread.Sleep(500);
                }
            }
            throw new Exception("The service did not start.");
        }

        public void Dispose()
        {
            // Sends SIGTERM to the bash process running start.sh and waits for kill itself, then
            // gives the script up to ten seconds to exit.
            Process.Start("kill", "-TERM " + start.Id).WaitForExit();
            start.WaitForExit(10000);
        }

        public static T Get<T>(string path)
        {
            using (WebClient client = new WebClient())
            {
                // WebClient throws a WebException on an error status, so a failing call ends the
                // test instead of decoding a body.
                return Read<T>(client.DownloadData(ServiceURL + "/" + path));
            }
        }

        public static T Post<T>(string path, object request)
        {
            using (WebClient client = new WebClient())
            using (MemoryStream body = new MemoryStream())
            {
                // Serializes with the request's runtime type, so members of derived request types
                // are written too.
                new DataContractJsonSerializer(request.GetType()).WriteObject(body, request);
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return Read<T>(client.UploadData(ServiceURL + "/" + path, body.ToArray()));
            }
        }

        /// <summary>
        /// Runs SQL on the service's database and returns the first value of its last result, if any.
        /// </summary>
        public static object Scalar(string sql)
        {
            using (SqlConnection connection = new SqlConnection(Config.ConnectionStrings.ConnectionStrings["PathLab"].ConnectionString))
            {
                connection.Open();
                // ExecuteScalar returns null for statements that give no result, such as a plain
                // UPDATE.
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs an INSERT and returns the new row's ID.
        /// </summary>
        public static int Insert(string sql)
        {
            // SCOPE_IDENTITY gives the identity created in this batch as a decimal, hence the
            // conversion to int.
            return Convert.ToInt32(Scalar(sql + "; SELECT SCOPE_IDENTITY()"));
        }

        /// <summary>
        /// Adds an active, verified user named Ravi and returns its ID.
        /// </summary>
        public static int AddUser()
        {
            return Insert("INSERT INTO USERS(MOBILE, NAME, ISACTIVE, REGISTEREDON, ISDELETED, ISOTPVERIFIED) VALUES('" + NewMobile() + "', 'Ravi', 1, GETDATE(), 0, 1)");
        }

        public static string NewMobile()
        {
            // Each call gives "98" plus the next counter value padded to eight digits, so the
            // first call gives 9800000001 and mobiles never repeat within a run.
            return "98" + Interlocked.Increment(ref mobiles).ToString("D8");
        }

        /// <summary>
        /// The SMS that the gateway stand-in has received, one "NUMBER: TEXT" a line.
        /// </summary>
        public static string SentSMS()
        {
            // GetLeftPart(UriPartial.Authority) keeps only the scheme, host and port, so the list
            // is read from the gateway's root rather than from the configured path.
            return new WebClient().DownloadString(new Uri(Config.AppSettings.Settings["SMSGatewayURL"].Value).GetLeftPart(UriPartial.Authority));
        }

        private static T Read<T>(byte[] json)
        {
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(new MemoryStream(json));
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh")))
            {
                // The trailing separator is trimmed first, because GetDirectoryName of a path that
                // ends in one returns that same directory.
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }
    }

    /// <summary>
    /// Lets xUnit create one ServiceFixture for every class marked [Collection("Service")] and
    /// dispose of it after all of them finish.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
