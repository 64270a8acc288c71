// Stand-in: a replacement for the ddfplus client library's historical requests, written from what
// EDS calls. GetResponse asks the data server of RequestChart.RequestHistory over HTTP (so that
// http_proxy takes both to the same place) and reads its CSV answer, one record a line:
// minutes "symbol,yyyy-MM-dd HH:mm,open,high,low,close,volume", ticks
// "symbol,yyyy-MM-dd HH:mm:ss,price,size". A failure throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace ddfplus.Historical.Client
{
    public enum DownloadFormat { CSV }

    public interface IRecord
    {
        DateTime Timestamp { get; }
    }

    public interface IMinute : IRecord
    {
        double Open { get; }
        double High { get; }
        double Low { get; }
        double Close { get; }
        long Volume { get; }
    }

    public interface ITick : IRecord
    {
        double Price { get; }
        int Size { get; }
    }

    public abstract class Request
    {
        const string sServer = "http://datasrv.ddfplus.com/isv/";

        public string Username;
        public string Password;
        public string Symbol;
        // Seconds.
        public int Timeout = 30;
        public DateTime Start;
        public DateTime End;
        public DownloadFormat DownloadFormat;
        public Hashtable Properties = new Hashtable();

        // The page that serves the request, with its own arguments, and the time it asks up to.
        protected abstract string Page();
        protected abstract DateTime Until();
        protected abstract IRecord Read(string[] fields);

        public List<IRecord> GetResponse()
        {
            string sUrl = sServer + Page()
                + "&username=" + Uri.EscapeDataString(Username ?? "")
                + "&password=" + Uri.EscapeDataString(Password ?? "")
                + "&symbol=" + Uri.EscapeDataString(Symbol ?? "")
                + "&start=" + Start.ToString("yyyyMMddHHmmss")
                + "&end=" + Until().ToString("yyyyMMddHHmmss");

            HttpWebRequest web = (HttpWebRequest)WebRequest.Create(sUrl);
            web.Timeout = Timeout * 1000;
            string sAnswer;
            using (WebResponse response = web.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                sAnswer = reader.ReadToEnd();
            }

            List<IRecord> list = new List<IRecord>();
            foreach (string sLine in sAnswer.Split('\n'))
            {
                if (sLine.Trim().Length > 0)
                {
                    list.Add(Read(sLine.Trim().Split(',')));
                }
            }
            return list;
        }

        protected static double Number(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        protected static DateTime Time(string s, string sFormat)
        {
            return DateTime.ParseExact(s, sFormat, CultureInfo.InvariantCulture);
        }
    }

    // Bars of Interval minutes from Start to End.
    public class MinuteRequest : Request
    {
        public int Interval = 1;

        protected override string Page()
        {
            return "minutes.htx?interval=" + Interval;
        }

        protected override DateTime Until()
        {
            return End;
        }

        protected override IRecord Read(string[] f)
        {
            Record r = new Record();
            r.Timestamp = Time(f[1], "yyyy-MM-dd HH:mm");
            r.Open = Number(f[2]);
            r.High = Number(f[3]);
            r.Low = Number(f[4]);
            r.Close = Number(f[5]);
            r.Volume = (long)Number(f[6]);
            return r;
        }
    }

    // The ticks of the day of Start.
    public class TickRequest : Request
    {
        protected override string Page()
        {
            return "ticks.htx?";
        }

        protected override DateTime Until()
        {
            return Start.Date.AddDays(1).AddSeconds(-1);
        }

        protected override IRecord Read(string[] f)
        {
            Record r = new Record();
            r.Timestamp = Time(f[1], "yyyy-MM-dd HH:mm:ss");
            r.Price = Number(f[2]);
            r.Size = (int)Number(f[3]);
            return r;
        }
    }

    class Record : IMinute, ITick
    {
        public DateTime Timestamp { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public long Volume { get; set; }
        public double Price { get; set; }
        public int Size { get; set; }
    }
}
