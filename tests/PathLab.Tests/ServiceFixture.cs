using System;
using System.Configuration;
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
            new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(Root, "002_CoreService", "App.config") }, ConfigurationUserLevel.None);
        public static readonly string ServiceURL = Config.AppSettings.Settings["ServiceURL"].Value;

        private readonly Process start;

        public ServiceFixture()
        {
            start = Process.Start(new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root, UseShellExecute = false });
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    new WebClient().DownloadString(ServiceURL + "/GetIPAddress");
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
            Process.Start("kill", "-TERM " + start.Id).WaitForExit();
            start.WaitForExit(10000);
        }

        public static T Get<T>(string path)
        {
            using (WebClient client = new WebClient())
            {
                return Read<T>(client.DownloadData(ServiceURL + "/" + path));
            }
        }

        public static T Post<T>(string path, object request)
        {
            using (WebClient client = new WebClient())
            using (MemoryStream body = new MemoryStream())
            {
                new DataContractJsonSerializer(request.GetType()).WriteObject(body, request);
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return Read<T>(client.UploadData(ServiceURL + "/" + path, body.ToArray()));
            }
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
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
