using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace EDS.Tests
{
    // Connect, list, the quote relay to the Ensign windows, the pulse, errors and Enum.
    public class RelayTests
    {
        [Fact]
        public void QuotesOfTheListedSymbolsReachEveryEnsignWindow()
        {
            Windows windows = new Windows("Ensign");
            // Three quotes, but only ESZ6 and $INX get listed, so NQZ6 must never reach a window;
            // $INX lacks most attributes, and its expected packet shows which fields then come out
            // empty and which come out 0.
            Servers.Write("quotes.txt",
                "quote symbol=\"ESZ6\" name=\"E-Mini S&amp;P 500\" flag=\"S\" bid=\"6050.25\" ask=\"6050.5\" bidsize=\"12\" asksize=\"9\" timestamp=\"2026-12-14 10:15:00\" record=\"2\" subrecord=\"8\" combined.open1=\"6041.75\" combined.high=\"6055\" combined.low=\"6038.5\" combined.last=\"6050.25\" combined.change=\"8.5\" combined.close1=\"6041.75\" combined.close2=\"6050\" combined.volume=\"154210\" combined.lastsize=\"3\" previous.openinterest=\"2210345\"",
                "quote symbol=\"$INX\" name=\"S&amp;P 500 Index\" bid=\"1\" combined.open1=\"6021.4\" combined.last=\"6027.33\" combined.change=\"5.93\"",
                "quote symbol=\"NQZ6\" name=\"E-Mini Nasdaq\" combined.last=\"21000\"");
            using (Eds eds = Eds.Open())
            {
                Ui.Run(() => eds.Get<CheckBox>("cbShowData").Checked = true);
                eds.Command("C _,ENuser,secret,acct,1\r\nL -ESZ6,-$INX");
                Assert.True(eds.WaitFor(() => windows.Received(0).Contains("Q=-ESZ6") && windows.Received(0).Contains("Q=-$INX")));

                string sent = windows.Received(0);
                // The &amp; in each quote's name is expected to arrive decoded as & in both
                // packets.
                Assert.Contains("[7] U=1797246900\r\nQ=-ESZ6,6050.25,8.5,6041.75,6055,6038.5,6041.75,6050,6050.25,6050.5,12,9,154210,3,2210345,E-Mini S&P 500\r\n", sent);
                Assert.Contains("[7] Q=-$INX,6027.33,,6021.4,0,0,0,,,,,,0,0,,S&P 500 Index\r\n", sent);
                Assert.DoesNotContain("NQZ6", sent);
                Assert.Equal("secret", eds.Box("edtPassword"));
                Assert.Equal("ENuser", ddfplus.Connection.Username);
                // With cbShowData checked, the log shows the quote as symbol, record 2, subrecord
                // 8 and then its values.
                Assert.Contains("ESZ6, 2, 8, 6050.25, 8.5", eds.Box("edtLog"));
                Assert.Contains("New Message: Logged in as ENuser\r\n", eds.Box("edtLog"));
                // edtPulse is expected to fill once the feed is running.
                Assert.True(eds.WaitFor(() => eds.Box("edtPulse").Length > 0));
                Assert.Contains("Status Change: Connected", eds.Box("edtLog"));
            }
        }

        [Fact]
        public void WithNoFeedServerTheLogShowsTheClientsError()
        {
            object started = Servers.Server;
            int port = Servers.ClosedPort();
            string server = Environment.GetEnvironmentVariable("DDFPLUS_SERVER");
            Environment.SetEnvironmentVariable("DDFPLUS_SERVER", "127.0.0.1:" + port);
            try
            {
                using (Eds eds = Eds.Open())
                {
                    eds.Command("L -ESZ6");
                    // The Client's connection error is expected in the log after the APIClient
                    // Error: prefix.
                    Assert.True(eds.WaitFor(() => eds.Box("edtLog").Contains("APIClient Error: Cannot connect to the feed server 127.0.0.1:" + port)));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("DDFPLUS_SERVER", server);
            }
        }

        [Fact]
        public void EnumListsTheEnsignWindowsOnceAndPacketsReachEachTaggedAsEds()
        {
            Windows windows = new Windows("Ensign", "Ensign 10", "Notepad");
            using (Eds eds = Eds.Open())
            {
                // Enum is pressed twice, yet each Ensign window must be listed once, and the
                // Notepad window not at all.
                Ui.Run(() => eds.Get<Button>("btnEnum").PerformClick());
                Ui.Run(() => eds.Get<Button>("btnEnum").PerformClick());
                List<string> handles = eds.Items("cmbHandles");
                // Sorted so that the check doesn't rest on the order in which the windows are
                // found.
                handles.Sort();
                Assert.Equal(new[] { "101 [Ensign]", "102 [Ensign 10]" }, handles);

                // SendIt must give the packet to every Ensign window, each receiving it prefixed
                // with [7], and none to Notepad.
                eds.Call("SendIt", "X=1\r\n");
                Assert.Equal("Ensign\n[7] X=1\r\n\n", windows.Received(0));
                Assert.Equal("Ensign 10\n[7] X=1\r\n\n", windows.Received(1));
                Assert.Equal("Notepad\n", windows.Received(2));
            }
        }
    }
}
