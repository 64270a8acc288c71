/*
 * Xunit tests that drive the Symbols table through Add, Update, Reset and its lookups, and compare
 * the exact strings it returns. Each test builds its own table and feeds it quotes from the Quote
 * helper, so no state passes between tests.
 */
using System;
using SyviRel;
using Xunit;

namespace EDS.Tests
{
    // The rules of the symbol table and of the packets that it makes.
    public class SymbolsTests
    {
        /// <summary>
        /// Every field is set to a fixed string so that the expected packets can be written out
        /// literally; the stock and index flags are set last, after the fields.
        /// </summary>
        static Symbol Quote(string symbol, DateTime time)
        {
            Symbol s = new Symbol(symbol);
            s.sLast = "10.5"; s.sChange = "0.5"; s.sOpen1 = "10"; s.sHigh = "11"; s.sLow = "9.5"; s.sClose1 = "10";
            s.sSettle = "10.25"; s.sBid = "10.4"; s.sAsk = "10.6"; s.sBidSize = "3"; s.sAskSize = "4";
            s.sVolume = "1200"; s.sTickVol = "2"; s.sOpenInt = "5000"; s.sName = "A, B";
            s.dtTickTime = time;
            s.SetStockFlag();
            s.SetIndexFlag();
            return s;
        }

        [Fact]
        public void AddInBothModesRefusesDuplicatesAndEmptySymbols()
        {
            Symbols symbols = new Symbols();
            // The leading sign is not part of the key: "+ESZ6" counts as a duplicate of "-ESZ6",
            // and "-" alone leaves an empty symbol, which is refused.
            Assert.True(symbols.Add("-ESZ6", "EDS", false));
            Assert.False(symbols.Add("+ESZ6", "EDS", false));
            Assert.False(symbols.Add("-", "EDS", false));
            Assert.False(symbols.Add("", "EDS", true));
            // In the other mode the same key is still a duplicate, so both modes share one table.
            Assert.False(symbols.Add("ESZ6", "EDS", true));
            Assert.True(symbols.Add("NQZ6", "TDS", true));

            Assert.Equal("ESZ6,NQZ6", symbols.GetSymbolList());
            // The lookup returns the name as it was stored, and an unknown symbol comes back as it
            // was given.
            Assert.Equal("-ESZ6", symbols.GetEnsignSymbol("ESZ6"));
            Assert.Equal("NQZ6", symbols.GetEnsignSymbol("NQZ6"));
            Assert.Equal("CLZ6", symbols.GetEnsignSymbol("CLZ6"));
        }

        [Fact]
        public void UpdateSendsOnlyTableSymbolsWithTheTimeWhenTheQuoteHasOne()
        {
            Symbols symbols = new Symbols();
            symbols.Add("-ESZ6", "EDS", false);

            // A quote for a symbol not in the table produces an empty string rather than a packet.
            Assert.Equal("", symbols.Update(Quote("NQZ6", new DateTime(2026, 12, 14, 10, 0, 0))));
            Assert.Equal("U=1797246000\r\nQ=-ESZ6,10.5,0.5,10,11,9.5,10,10.25,10.4,10.6,3,4,1200,2,5000,A, B\r\n",
                symbols.Update(Quote("ESZ6", new DateTime(2026, 12, 14, 10, 0, 0))));
            // A default DateTime counts as having no time, so no U line comes before the Q line.
            Assert.StartsWith("Q=-ESZ6,", symbols.Update(Quote("ESZ6", new DateTime())));
        }

        [Fact]
        public void StocksHaveNoOpenInterestOrSettleAndIndexesNoBidAskOrSizes()
        {
            Symbols symbols = new Symbols();
            symbols.Add("-IBM", "EDS", false);
            symbols.Add("-$INX", "EDS", false);

            // IBM leaves the settle and open-interest fields empty, while $INX leaves bid, ask and
            // both sizes empty; the commas still keep every field in its place.
            Assert.Equal("Q=-IBM,10.5,0.5,10,11,9.5,10,,10.4,10.6,3,4,1200,2,,A, B\r\n", symbols.Update(Quote("IBM", new DateTime())));
            Assert.Equal("Q=-$INX,10.5,0.5,10,11,9.5,10,10.25,,,,,1200,2,5000,A, B\r\n", symbols.Update(Quote("$INX", new DateTime())));
        }

        [Fact]
        public void ResetEmptiesTheTable()
        {
            Symbols symbols = new Symbols();
            symbols.Add("-ESZ6", "EDS", false);
            symbols.Reset();
            Assert.Equal("", symbols.GetSymbolList());
            Assert.Equal("", symbols.Update(Quote("ESZ6", new DateTime())));
            // After Reset the same symbol can be added again.
            Assert.True(symbols.Add("-ESZ6", "EDS", false));
        }

        [Fact]
        public void IsValidTellsTheFeedSymbolAndTheLastPriceOnceAQuoteHasCome()
        {
            Symbols symbols = new Symbols();
            symbols.Add("-ESZ6", "EDS", false);
            Assert.Equal("-ESZ6 is ESZ6 on EDS, no quote yet.", symbols.IsValid("-ESZ6"));
            symbols.Update(Quote("ESZ6", new DateTime()));
            // Once a quote has arrived, the reply shows its last price.
            Assert.Equal("-ESZ6 is ESZ6 on EDS, last 10.5", symbols.IsValid("-ESZ6"));
            Assert.Equal("-NQZ6 is not in the symbol table.", symbols.IsValid("-NQZ6"));
        }
    }
}
