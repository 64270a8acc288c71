using System;

namespace SyviRel
{
    public class Symbol
    {
        // The feed's symbol, and the fields of its latest quote as PacketizeQuote fills them.
        public string sSymbol;
        public string sName;
        public string sOpen1;
        public string sOpen2;
        public string sClose1;
        public string sClose2;
        public string sOpenInt;
        public string sChange;
        public string sHigh;
        public string sLow;
        public string sLast;
        public string sAsk;
        public string sBid;
        public string sBidSize;
        public string sAskSize;
        public string sVolume;
        public string sTickVol;
        public string sPermission;
        public string sSession;
        public string sSettle;

        public double dLast;
        public double dNet;
        public DateTime dtTickTime;

        public char cRecord;
        public char cSubRecord;
        public char cExchange;
        public char cElement;

        public uint uiVolume;

        // Set by SetStockFlag and SetIndexFlag, read by Symbols.Update.
        public bool bStock;
        public bool bIndex;

        public Symbol(string s)
        {
            sSymbol = s;
        }

        // The feed's index symbols begin with '$', such as $INX.
        public void SetIndexFlag()
        {
            bIndex = sSymbol.StartsWith("$");
        }

        // A stock is not an index and carries no digit: a futures symbol such as ESM0 carries its year.
        public void SetStockFlag()
        {
            bStock = !sSymbol.StartsWith("$");
            foreach (char c in sSymbol)
            {
                if (Char.IsDigit(c))
                {
                    bStock = false;
                }
            }
        }
    }
}
