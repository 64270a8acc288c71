// Stand-in: a replacement for the ddfplus client library's Quote and Session, written from what
// EDS calls. A quote is one message line of the feed server: attributes name="value", the
// sessions' ones prefixed "combined." or "previous.".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ddfplus
{
    public class Quote
    {
        public string Symbol;
        public SessionList Sessions = new SessionList();
        public byte[] Source;
        public double Ask;
        public double Bid;
        public int AskSize;
        public int BidSize;
        public DateTime Timestamp;
        public int Permission;
        public char Record;
        public char Subrecord;
        public char Exchange;
        public char Element;

        internal static Dictionary<string, string> Attributes(string sLine)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(sLine, "([\\w.]+)=\"([^\"]*)\""))
            {
                attributes[m.Groups[1].Value] = m.Groups[2].Value;
            }
            return attributes;
        }

        internal static Quote Parse(string sLine)
        {
            Fields f = new Fields(Attributes(sLine), "");
            Quote q = new Quote();
            q.Symbol = f.Text("symbol");
            q.Source = Encoding.ASCII.GetBytes(sLine);
            q.Ask = f.Number("ask");
            q.Bid = f.Number("bid");
            q.AskSize = (int)f.Number("asksize");
            q.BidSize = (int)f.Number("bidsize");
            q.Timestamp = f.Time("timestamp");
            q.Permission = (int)f.Number("permission");
            q.Record = f.Char("record");
            q.Subrecord = f.Char("subrecord");
            q.Exchange = f.Char("exchange");
            q.Element = f.Char("element");
            foreach (string sName in new string[] { "combined", "previous" })
            {
                Fields s = new Fields(f.attributes, sName + ".");
                if (s.Any())
                {
                    q.Sessions.Add(sName, Session.Parse(s));
                }
            }
            return q;
        }
    }

    // The sessions of a quote by name; null for a session that the message lacks.
    public class SessionList
    {
        Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        public Session this[string sName]
        {
            get
            {
                Session s;
                return sessions.TryGetValue(sName, out s) ? s : null;
            }
        }

        internal void Add(string sName, Session s)
        {
            sessions[sName] = s;
        }
    }

    public class Session
    {
        public double Open1;
        public double Open2;
        public double Close1;
        public double Close2;
        public double High;
        public double Low;
        public double Last;
        public double Change;
        public long OpenInterest;
        public uint Volume;
        public int LastSize;
        public string TradeSession;

        internal static Session Parse(Fields f)
        {
            Session s = new Session();
            s.Open1 = f.Number("open1");
            s.Open2 = f.Number("open2");
            s.Close1 = f.Number("close1");
            s.Close2 = f.Number("close2");
            s.High = f.Number("high");
            s.Low = f.Number("low");
            s.Last = f.Number("last");
            s.Change = f.Number("change");
            s.OpenInterest = (long)f.Number("openinterest");
            s.Volume = (uint)f.Number("volume");
            s.LastSize = (int)f.Number("lastsize");
            s.TradeSession = f.Text("session");
            return s;
        }
    }

    // The attributes of one message, read with a prefix; a missing one reads as empty or zero.
    class Fields
    {
        public Dictionary<string, string> attributes;
        string sPrefix;

        public Fields(Dictionary<string, string> attributes, string prefix)
        {
            this.attributes = attributes;
            sPrefix = prefix;
        }

        public bool Any()
        {
            foreach (string sKey in attributes.Keys)
            {
                if (sKey.StartsWith(sPrefix))
                {
                    return true;
                }
            }
            return false;
        }

        public string Text(string sName)
        {
            string s;
            return attributes.TryGetValue(sPrefix + sName, out s) ? s : "";
        }

        public double Number(string sName)
        {
            string s = Text(sName);
            return s.Length == 0 ? 0 : double.Parse(s, CultureInfo.InvariantCulture);
        }

        public char Char(string sName)
        {
            string s = Text(sName);
            return s.Length == 0 ? '\0' : s[0];
        }

        public DateTime Time(string sName)
        {
            string s = Text(sName);
            return s.Length == 0 ? new DateTime() : DateTime.ParseExact(s, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
