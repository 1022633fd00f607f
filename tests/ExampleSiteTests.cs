/*
 * Starts the example site through a shell script on two free ports and polls its default page
 * until it is served. It then checks that the page names the upload module's Init, and finally
 * terminates the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class ExampleSiteTests
{
    private static int FreePort()
    {
        // Port 0 lets the system choose a free port, which is read back and then released for the
        // site to use.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string Get(string url)
    {
        try
        {
            using (WebClient client = new WebClient())
                return client.DownloadString(url);
        }
        catch (WebException error)
        {
            // A null result means no response was received, so the caller keeps polling. Error
            // responses still return their body, so a 502 page can be recognised.
            if (error.Response == null)
                return null;
            using (StreamReader reader = new StreamReader(error.Response.GetResponseStream()))
                return reader.ReadToEnd();
        }
    }

    [Fact]
    public void TheHostRunsEachRequestThroughTheUploadModule()
    {
        string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        int port = FreePort();
        ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(root, "example/start.sh")) { UseShellExecute = false };
        start.EnvironmentVariables["PORT"] = port.ToString();
        start.EnvironmentVariables["FASTCGI_PORT"] = FreePort().ToString();
        Process site = Process.Start(start);
        try
        {
            string page = null;
            // It tries up to 120 times, 500 ms apart, while there is no page yet or the page still
            // reports 502 Bad Gateway.
            for (int i = 0; i < 120 && (page == null || page.Contains("502 Bad Gateway")); i++)
            {
                Thread.Sleep(500);
                page = Get("http://127.0.0.1:" + port + "/Default.aspx");
            }

            Assert.Contains("ValmeRio.KFileUploadPlus.UploadModule.Init", page);
        }
        finally
        {
            Process.Start("kill", "-TERM " + site.Id).WaitForExit();
            // The process must exit within 30 seconds of the TERM signal.
            Assert.True(site.WaitForExit(30000));
        }
    }
}
