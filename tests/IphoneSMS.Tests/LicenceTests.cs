/*
 * Checks that an email refused by the licence server leaves the program locked. LicenceServer.exe
 * is started on a free local port and reached through http_proxy. The test submits an email in the
 * licence window, closes the refusal message and expects the licence window back. It then reads
 * the request from the server's log.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using WindowsApplication1;
using Xunit;

public class LicenceTests
{
    [Fact]
    public void An_email_that_the_licence_server_refuses_leaves_the_program_locked()
    {
        var home = new Home();
        home.AddBackup("device1", "14.2", false, Home.Ios14Messages);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        // Port 0 lets the OS choose a free port, which is released again so the server can bind
        // it.
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = Process.Start(new ProcessStartInfo("mono", "LicenceServer.exe " + port)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
        });
        // The server prints this first line only after its listener has started, so reading it
        // waits until requests can be accepted.
        server.StandardOutput.ReadLine();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);

        try
        {
            Home.OnUiThread(() =>
            {
                using (Form1 form = Home.Start())
                {
                    bool stillOpen = false;
                    // The steps run in turn: submit the email, close the refusal, then record and
                    // cancel the reopened licence window.
                    var seen = Home.WithDialogs(() => Home.Get<Button>(form, "unlock").PerformClick(),
                        window => { window.Controls.OfType<TextBox>().Single().Text = "ann@example.com"; Home.Click(window, "OK"); },
                        messageBox => messageBox.Close(),
                        window => { stillOpen = window.Visible; Home.Click(window, "Cancel"); });

                    Assert.Equal(new[] { Home.LicenceWindow, "Email not registered.", Home.LicenceWindow }, seen);
                    Assert.True(stillOpen);
                    Assert.False(Home.Get<bool>(form, "ExportEnabled"));
                    Assert.True(Home.Get<Button>(form, "unlock").Visible);
                }
            });
        }
        finally
        {
            Environment.SetEnvironmentVariable("http_proxy", null);
            server.Kill();
        }
        Assert.Contains("GET http://shop.example/check_activation.php?email=ann@example.com", server.StandardOutput.ReadToEnd());
    }
}
