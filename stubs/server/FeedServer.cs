// Stand-in for the Barchart servers that EDS talks to, on this machine's loopback, fed from data
// files in one folder that the person running it writes:
// - the streaming feed (what the ddfplus replacement's Client connects to): it takes "LOGIN user
//   password" and "GO sym1,sym2" lines, and each second sends a timestamp message and the lines of
//   quotes.txt that are quote messages for the subscribed symbols;
// - the historical data server, as the target of http_proxy: data.htx (daily.csv, weekly.csv,
//   monthly.csv), minutes.htx (minutes.csv) and ticks.htx (ticks.csv), each answered with the
//   file's rows for the symbol in the requested range.
// Usage: FeedServer.exe DATA_FOLDER [FEED_PORT=7500] [HTTP_PORT=7501]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace FeedServer
{
    public class Server
    {
        string sData;
        TcpListener feed;
        TcpListener http;

        public Server(string sDataFolder)
        {
            sData = sDataFolder;
        }

        public int FeedPort { get { return ((IPEndPoint)feed.LocalEndpoint).Port; } }
        public int HttpPort { get { return ((IPEndPoint)http.LocalEndpoint).Port; } }

        static void Main(string[] args)
        {
            Server server = new Server(args.Length > 0 ? args[0] : ".");
            server.Start(args.Length > 1 ? int.Parse(args[1]) : 7500, args.Length > 2 ? int.Parse(args[2]) : 7501);
            Console.WriteLine("Feed on 127.0.0.1:" + server.FeedPort + ", data server (http_proxy) on 127.0.0.1:" + server.HttpPort);
            Thread.Sleep(Timeout.Infinite);
        }

        // Port 0 takes a free port.
        public void Start(int iFeedPort, int iHttpPort)
        {
            feed = new TcpListener(IPAddress.Loopback, iFeedPort);
            http = new TcpListener(IPAddress.Loopback, iHttpPort);
            feed.Start();
            http.Start();
            Accept(feed, Feed);
            Accept(http, Http);
        }

        static void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            Thread t = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    Thread s = new Thread(() => { try { serve(client); } catch (Exception) { } client.Close(); });
                    s.IsBackground = true;
                    s.Start();
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        static string Attribute(string sLine, string sName)
        {
            Match m = Regex.Match(sLine, "(?:^| )" + sName + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : "";
        }

        void Feed(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
            writer.NewLine = "\n";
            writer.AutoFlush = true;
            HashSet<string> subscribed = new HashSet<string>();
            bool bOpen = true;

            Thread sender = new Thread(() =>
            {
                try
                {
                    while (bOpen)
                    {
                        List<string> lines = new List<string>();
                        lines.Add("timestamp value=\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\"");
                        string sFile = Path.Combine(sData, "quotes.txt");
                        lock (subscribed)
                        {
                            foreach (string sLine in File.Exists(sFile) ? File.ReadAllLines(sFile) : new string[0])
                            {
                                if (sLine.StartsWith("quote ") && subscribed.Contains(Attribute(sLine, "symbol")))
                                {
                                    lines.Add(sLine);
                                }
                            }
                        }
                        lock (writer)
                        {
                            foreach (string sLine in lines)
                            {
                                writer.WriteLine(sLine);
                            }
                        }
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception)
                {
                    client.Close();
                }
            });
            sender.IsBackground = true;

            string sCommand;
            while ((sCommand = reader.ReadLine()) != null)
            {
                if (sCommand.StartsWith("LOGIN "))
                {
                    lock (writer)
                    {
                        writer.WriteLine("message text=\"Logged in as " + sCommand.Split(' ')[1] + "\"");
                    }
                    sender.Start();
                }
                else if (sCommand.StartsWith("GO "))
                {
                    lock (subscribed)
                    {
                        subscribed.Clear();
                        subscribed.UnionWith(sCommand.Substring(3).Split(','));
                    }
                }
            }
            bOpen = false;
        }

        void Http(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string sRequest = reader.ReadLine();
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }

            // "GET http://host/isv/data.htx?a=b&c=d HTTP/1.1", or with the path alone.
            string sUrl = sRequest.Split(' ')[1];
            int iQuery = sUrl.IndexOf('?');
            string sPage = Path.GetFileName(iQuery < 0 ? sUrl : sUrl.Substring(0, iQuery));
            Dictionary<string, string> query = new Dictionary<string, string>();
            foreach (string sPair in (iQuery < 0 ? "" : sUrl.Substring(iQuery + 1)).Split('&'))
            {
                int iEq = sPair.IndexOf('=');
                if (iEq > 0)
                {
                    query[sPair.Substring(0, iEq)] = Uri.UnescapeDataString(sPair.Substring(iEq + 1));
                }
            }

            string sBody = null;
            string sKind;
            if (sPage == "data.htx" && query.TryGetValue("data", out sKind) && sKind.EndsWith("continue"))
            {
                sBody = Rows(sKind.Replace("continue", "") + ".csv", "MM/dd/yyyy", query["symbol"],
                    Time(query["startdate"], "MMddyy"), Time(query["enddate"], "MMddyy"));
            }
            else if (sPage == "minutes.htx" || sPage == "ticks.htx")
            {
                sBody = Rows(sPage.Replace(".htx", ".csv"), sPage == "ticks.htx" ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm",
                    query["symbol"], Time(query["start"], "yyyyMMddHHmmss"), Time(query["end"], "yyyyMMddHHmmss"));
            }

            byte[] body = Encoding.ASCII.GetBytes(sBody ?? "Not found\n");
            string sHead = "HTTP/1.0 " + (sBody == null ? "404 Not Found" : "200 OK") + "\r\nContent-Type: text/plain\r\n"
                + "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            byte[] head = Encoding.ASCII.GetBytes(sHead);
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }

        static DateTime Time(string s, string sFormat)
        {
            return DateTime.ParseExact(s, sFormat, CultureInfo.InvariantCulture);
        }

        // The rows of a data file ("symbol,time,...") for the symbol, from start to end.
        string Rows(string sFile, string sFormat, string sSymbol, DateTime dtStart, DateTime dtEnd)
        {
            StringBuilder sb = new StringBuilder();
            string sPath = Path.Combine(sData, sFile);
            foreach (string sLine in File.Exists(sPath) ? File.ReadAllLines(sPath) : new string[0])
            {
                string[] f = sLine.Split(',');
                DateTime dt;
                if (f.Length > 2 && f[0] == sSymbol
                    && DateTime.TryParseExact(f[1], sFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
                    && dt >= dtStart && dt <= dtEnd)
                {
                    sb.Append(sLine).Append('\n');
                }
            }
            return sb.ToString();
        }
    }
}
