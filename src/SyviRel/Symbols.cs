using System;
using System.Collections.Generic;

namespace SyviRel
{
    public class Symbols
    {
        // One entry for each subscribed symbol, in the order added.
        class Entry
        {
            public string sEnsign;
            public string sSymbol;
            public string sName;
            public Symbol last;
        }

        List<Entry> entries = new List<Entry>();
        FeedTime feedTime = new FeedTime();

        Entry Find(string sSymbol)
        {
            foreach (Entry e in entries)
            {
                if (e.sSymbol == sSymbol)
                {
                    return e;
                }
            }
            return null;
        }

        // The feed symbol is the Ensign symbol less its prefix ("-ESM0" gives "ESM0"), or in E10
        // mode the Ensign symbol itself.
        public bool Add(string sEnsign, string sName, bool bIsES10)
        {
            string sSymbol = bIsES10 ? sEnsign : (sEnsign.Length > 0 ? sEnsign.Remove(0, 1) : "");

            if (sSymbol.Length == 0 || Find(sSymbol) != null)
            {
                return false;
            }

            Entry e = new Entry();
            e.sEnsign = sEnsign;
            e.sSymbol = sSymbol;
            e.sName = sName;
            entries.Add(e);
            return true;
        }

        // The feed symbols, comma-separated, for the ddfplus Client.
        public string GetSymbolList()
        {
            List<string> list = new List<string>();
            foreach (Entry e in entries)
            {
                list.Add(e.sSymbol);
            }
            return String.Join(",", list.ToArray());
        }

        public string GetEnsignSymbol(string sSymbol)
        {
            Entry e = Find(sSymbol);
            return e != null ? e.sEnsign : sSymbol;
        }

        // Q=ENSIGN,last,change,open,high,low,close,settle,bid,ask,bidsize,asksize,volume,tradesize,openint,name
        // A stock has no open interest and no settle; an index no bid, ask or sizes.
        public string Update(Symbol sym)
        {
            Entry e = Find(sym.sSymbol);
            if (e == null)
            {
                return "";
            }
            e.last = sym;

            string[] fields = new string[] {
                e.sEnsign, sym.sLast, sym.sChange, sym.sOpen1, sym.sHigh, sym.sLow, sym.sClose1,
                sym.bStock ? "" : sym.sSettle,
                sym.bIndex ? "" : sym.sBid, sym.bIndex ? "" : sym.sAsk,
                sym.bIndex ? "" : sym.sBidSize, sym.bIndex ? "" : sym.sAskSize,
                sym.sVolume, sym.sTickVol,
                sym.bStock ? "" : sym.sOpenInt,
                sym.sName };

            return feedTime.SetTime(sym) + "Q=" + String.Join(",", fields) + "\r\n";
        }

        public void Reset()
        {
            entries.Clear();
        }

        // What a double-click on the Ensign Symbols list shows.
        public string IsValid(string sEnsign)
        {
            foreach (Entry e in entries)
            {
                if (e.sEnsign == sEnsign)
                {
                    string s = sEnsign + " is " + e.sSymbol + " on " + e.sName;
                    if (e.last == null)
                    {
                        return s + ", no quote yet.";
                    }
                    return s + ", last " + e.last.sLast;
                }
            }
            return sEnsign + " is not in the symbol table.";
        }
    }
}
