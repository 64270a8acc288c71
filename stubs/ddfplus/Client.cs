// Stand-in: a replacement for the ddfplus client library's Client, written from what EDS calls.
// Setting Symbols connects to the feed server that DDFPLUS_SERVER names (host:port, by default
// 127.0.0.1:7500), logs in with Connection.Username and Password and subscribes the list; ""
// drops the subscription and the connection. The server's messages are raised as events on the
// client's own reader thread.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ddfplus
{
    public class Client
    {
        public delegate void NewTimestampEventHandler(object sender, NewTimestampEventArgs e);
        public delegate void NewQuoteEventHandler(object sender, NewQuoteEventArgs e);
        public delegate void NewBookQuoteEventHandler(object sender, NewBookQuoteEventArgs e);
        public delegate void NewMessageEventHandler(object sender, NewMessageEventArgs e);
        public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);

        public class NewTimestampEventArgs : EventArgs
        {
            public DateTime Timestamp;
        }

        public class NewQuoteEventArgs : EventArgs
        {
            public Quote Quote;
        }

        public class NewBookQuoteEventArgs : EventArgs
        {
        }

        public class NewMessageEventArgs : EventArgs
        {
            public string Message;
        }

        public class ErrorEventArgs : EventArgs
        {
            public string Description;
        }

        public event NewTimestampEventHandler NewTimestamp;
        public event NewQuoteEventHandler NewQuote;
        public event NewBookQuoteEventHandler NewBookQuote;
        public event NewMessageEventHandler NewMessage;
        public event ErrorEventHandler Error;

        string sSymbols = "";
        TcpClient tcp;
        StreamWriter writer;

        public string Symbols
        {
            get { return sSymbols; }
            set
            {
                sSymbols = value ?? "";
                if (sSymbols.Length == 0)
                {
                    Close();
                    return;
                }
                if (tcp == null && !Open())
                {
                    return;
                }
                try
                {
                    writer.WriteLine("GO " + sSymbols);
                    Connection.Trace("traceinfo", "Subscribed " + sSymbols);
                }
                catch (Exception e)
                {
                    Close();
                    OnError("Subscribing failed: " + e.Message);
                }
            }
        }

        bool Open()
        {
            string sServer = Environment.GetEnvironmentVariable("DDFPLUS_SERVER") ?? "127.0.0.1:7500";
            try
            {
                int iColon = sServer.LastIndexOf(':');
                tcp = new TcpClient(sServer.Substring(0, iColon), int.Parse(sServer.Substring(iColon + 1)));
                writer = new StreamWriter(tcp.GetStream(), Encoding.ASCII);
                writer.AutoFlush = true;
                writer.NewLine = "\n";
                writer.WriteLine("LOGIN " + Connection.Username + " " + Connection.Password);
            }
            catch (Exception e)
            {
                tcp = null;
                OnError("Cannot connect to the feed server " + sServer + ": " + e.Message);
                return false;
            }
            Thread reader = new Thread(Read);
            reader.IsBackground = true;
            reader.Start(tcp);
            Connection.OnStatusChange(this, "Connected to " + sServer);
            return true;
        }

        void Close()
        {
            TcpClient old = tcp;
            tcp = null;
            if (old != null)
            {
                old.Close();
                Connection.OnStatusChange(this, "Disconnected");
            }
        }

        void OnError(string sDescription)
        {
            Connection.Trace("traceerrors", sDescription);
            ErrorEventHandler handler = Error;
            if (handler != null)
            {
                ErrorEventArgs e = new ErrorEventArgs();
                e.Description = sDescription;
                handler(this, e);
            }
        }

        // The reader thread: one message a line, until the line breaks or Close ends it.
        void Read(object o)
        {
            TcpClient mine = (TcpClient)o;
            try
            {
                StreamReader reader = new StreamReader(mine.GetStream(), Encoding.ASCII);
                string sLine;
                while ((sLine = reader.ReadLine()) != null)
                {
                    try
                    {
                        Dispatch(sLine);
                    }
                    catch (FormatException)
                    {
                        OnError("Unreadable message: " + sLine);
                    }
                }
            }
            catch (Exception)
            {
            }
            if (tcp == mine)
            {
                Close();
                OnError("The connection to the feed server was lost.");
            }
        }

        void Dispatch(string sLine)
        {
            if (sLine.StartsWith("quote "))
            {
                NewQuoteEventHandler handler = NewQuote;
                if (handler != null)
                {
                    NewQuoteEventArgs e = new NewQuoteEventArgs();
                    e.Quote = Quote.Parse(sLine);
                    handler(this, e);
                }
            }
            else if (sLine.StartsWith("timestamp "))
            {
                NewTimestampEventHandler handler = NewTimestamp;
                if (handler != null)
                {
                    NewTimestampEventArgs e = new NewTimestampEventArgs();
                    e.Timestamp = new Fields(Quote.Attributes(sLine), "").Time("value");
                    handler(this, e);
                }
            }
            else if (sLine.StartsWith("message "))
            {
                NewMessageEventHandler handler = NewMessage;
                if (handler != null)
                {
                    NewMessageEventArgs e = new NewMessageEventArgs();
                    e.Message = new Fields(Quote.Attributes(sLine), "").Text("text");
                    handler(this, e);
                }
            }
        }
    }
}
