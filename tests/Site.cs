using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace EJGrid.Tests
{
    public class Site : IDisposable
    {
        Process start;
        public HttpClient Client;

        public Site()
        {
            string root = Path.GetFullPath("../../../..");
            File.Delete(root + "/src/App_Data/NORTHWND.db");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var info = new ProcessStartInfo("bash", root + "/start") { UseShellExecute = false };
            info.EnvironmentVariables["PORT"] = port.ToString();
            start = Process.Start(info);
            Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port), Timeout = TimeSpan.FromMinutes(2) };
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    if (Client.GetAsync("Testing/Index").Result.IsSuccessStatusCode)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(1000);
            }
            throw new TimeoutException("The site did not start");
        }

        public void Dispose()
        {
            Process.Start("kill", start.Id.ToString()).WaitForExit();
            start.WaitForExit();
        }
    }
}
