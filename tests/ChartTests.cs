using System;
using System.Collections;
using System.Net;
using System.Text;
using BarChart;
using Xunit;

namespace EDS.Tests
{
    // Chart requests through the historical part and the stand-in data server.
    public class ChartTests
    {
        /// <summary>
        /// Used only for its GetUTCTime in Row; in this file it is never sent a request.
        /// </summary>
        static readonly RequestChart Utc = new RequestChart();

        /// <summary>
        /// Builds a request for ESZ6 shown to Ensign as -ESZ6 and returns what GetChart queued; the
        /// assertions compare the queued strings whole.
        /// </summary>
        static Queue Chart(string interval, DateTime start, DateTime stop)
        {
            object started = Servers.Server;
            RequestChart rc = new RequestChart();
            rc.sUsername = "ENuser";
            rc.sPassword = "secret";
            rc.sSymbol = "ESZ6";
            rc.sEnsign = "-ESZ6";
            rc.sInterval = interval;
            rc.dtStartDateTime = start;
            rc.dtStopDateTime = stop;
            Queue data = new Queue();
            rc.GetChart(ref data);
            return data;
        }

        /// <summary>
        /// Expected row: r=, the converted time, a comma, the values and CRLF.
        /// </summary>
        static string Row(DateTime time, string values)
        {
            return "r=" + Utc.GetUTCTime(time) + "," + values + "\r\n";
        }

        [Fact]
        public void MinuteBarsInTheRange()
        {
            // Only the ESZ6 rows from 09:30 to 09:35 may come back: the NQZ6 row is another symbol
            // and the 09:40 row lies after the stop time, so two rows are expected.
            Servers.Write("minutes.csv", "ESZ6,2026-12-14 09:30,1,2,0.5,1.5,100", "NQZ6,2026-12-14 09:31,9,9,9,9,9",
                "ESZ6,2026-12-14 09:31,1.5,2.5,1,2,200", "ESZ6,2026-12-14 09:40,2,3,2,3,300");
            Queue data = Chart("1", new DateTime(2026, 12, 14, 9, 30, 0), new DateTime(2026, 12, 14, 9, 35, 0));
            Assert.Equal(new object[] { "R=-ESZ6,1\r\n" + Row(new DateTime(2026, 12, 14, 9, 30, 0), "1,2,0.5,1.5,100")
                + Row(new DateTime(2026, 12, 14, 9, 31, 0), "1.5,2.5,1,2,200") + "z=\r\n" }, data.ToArray());
        }

        [Fact]
        public void TicksDayByDay()
        {
            // The range runs from 18:00 on the 14th to 17:00 on the 15th, yet every tick of those
            // two days is expected, 09:30 on the 14th included, while the ticks of the 13th and
            // the 16th are not, so ticks are expected by whole days.
            Servers.Write("ticks.csv", "ESZ6,2026-12-13 23:59:59,1,1", "ESZ6,2026-12-14 09:30:00,1.5,3",
                "ESZ6,2026-12-14 09:30:02,1.75,1", "ESZ6,2026-12-15 09:30:00,2,1", "ESZ6,2026-12-16 09:30:00,3,1");
            Queue data = Chart("T", new DateTime(2026, 12, 14, 18, 0, 0), new DateTime(2026, 12, 15, 17, 0, 0));
            Assert.Equal(new object[] { "R=-ESZ6,T\r\n" + Row(new DateTime(2026, 12, 14, 9, 30, 0), "1.5,3")
                + Row(new DateTime(2026, 12, 14, 9, 30, 2), "1.75,1") + Row(new DateTime(2026, 12, 15, 9, 30, 0), "2,1") + "z=\r\n" }, data.ToArray());
        }

        [Theory]
        [InlineData("D", "daily.csv")]
        [InlineData("W", "weekly.csv")]
        public void DailyAndWeeklyBarsWithVolumeDefaultingToZero(string interval, string file)
        {
            // The 12/07 and 12/14 rows lie outside 10 to 11 December; the 12/11 row has no volume
            // and is expected back with 0 as its fifth value.
            Servers.Write(file, "ESZ6,12/07/2026,0,0,0,0,0", "ESZ6,12/10/2026,1,2,0.5,1.5,100", "ESZ6,12/11/2026,1.5,2.5,1,2", "ESZ6,12/14/2026,0,0,0,0,0");
            Queue data = Chart(interval, new DateTime(2026, 12, 10), new DateTime(2026, 12, 11));
            Assert.Equal(new object[] { "R=-ESZ6," + interval + "\r\n" + Row(new DateTime(2026, 12, 10), "1,2,0.5,1.5,100")
                + Row(new DateTime(2026, 12, 11), "1.5,2.5,1,2,0") + "z=\r\n" }, data.ToArray());
        }

        [Theory]
        [InlineData("1")]
        [InlineData("D")]
        public void AFailedRequestStillEndsItsChart(string interval)
        {
            object started = Servers.Server;
            // The default proxy is process-wide, so the old one is kept here and put back in
            // finally; otherwise later chart tests would keep sending to the closed port.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // With every data request failing, both a minute and a daily chart must still send the
            // header followed at once by z=.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Servers.ClosedPort());
            try
            {
                Queue data = Chart(interval, new DateTime(2026, 12, 10), new DateTime(2026, 12, 11));
                Assert.Equal(new object[] { "R=-ESZ6," + interval + "\r\nz=\r\n" }, data.ToArray());
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        [Fact]
        public void TicksFailingOnALaterDayKeepTheEarlierDaysAndTheEnd()
        {
            Servers.Write("ticks.csv", "ESZ6,2026-12-14 09:30:00,1.5,3", "ESZ6,2026-12-15 09:30:00,unreadable,1");
            Queue data = Chart("T", new DateTime(2026, 12, 14, 9, 0, 0), new DateTime(2026, 12, 15, 18, 0, 0));
            Assert.Equal(new object[] { "R=-ESZ6,T\r\n" + Row(new DateTime(2026, 12, 14, 9, 30, 0), "1.5,3") + "z=\r\n" }, data.ToArray());
        }

        [Fact]
        public void LongChartsGoInPacketsOf2000Rows()
        {
            // 2001 consecutive days from 1 January 2020, all inside the requested range and one
            // more than the 2000 rows a packet is expected to hold.
            string[] rows = new string[2001];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = "ESZ6," + new DateTime(2020, 1, 1).AddDays(i).ToString("MM/dd/yyyy") + ",1,2,0.5,1.5,100";
            }
            Servers.Write("daily.csv", rows);
            Queue data = Chart("D", new DateTime(2020, 1, 1), new DateTime(2025, 12, 31));

            Assert.Equal(2, data.Count);
            string first = (string)data.Dequeue();
            // Splitting on r= gives one piece more than there are rows, and the header's capital
            // R= doesn't match, so 2000 rows give 2001 pieces.
            Assert.Equal(2000, first.Split(new[] { "r=" }, StringSplitOptions.None).Length - 1);
            // A full packet ends with Z=, not z=.
            Assert.EndsWith("1.5,100\r\nZ=\r\n", first);
            // The 2001st row, 2000 days after 1 January 2020, is the only row of the second
            // packet, which has no header and ends with z=.
            Assert.Equal(Row(new DateTime(2020, 1, 1).AddDays(2000), "1,2,0.5,1.5,100") + "z=\r\n", data.Dequeue());
        }

        [Fact]
        public void ARequestFromEnsignReachesItsWindow()
        {
            Windows windows = new Windows("Ensign");
            Servers.Write("daily.csv", "ESZ6,12/10/2026,1,2,0.5,1.5,100");
            using (Eds eds = Eds.Open())
            {
                eds.Command("C _,ENuser,secret,acct,1");
                // Seconds from 1970-01-01 to 06:00 on 10 December 2026; the R command asks from
                // that moment to one day (86400 seconds) later.
                long start = (long)(new DateTime(2026, 12, 10, 6, 0, 0) - new DateTime(1970, 1, 1)).TotalSeconds;
                eds.Command("R ESZ6,D," + start + "," + (start + 86400));
                Assert.True(eds.WaitFor(() => windows.Received(0).Contains("z=")));
                // The header carries ESZ6 as the R command gave it, without the dash that the
                // direct requests above pass as their Ensign symbol.
                Assert.Equal("Ensign\n[7] R=ESZ6,D\r\n" + Row(new DateTime(2026, 12, 10), "1,2,0.5,1.5,100") + "z=\r\n\n", windows.Received(0));
            }
        }
    }
}
