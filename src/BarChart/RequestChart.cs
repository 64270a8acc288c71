/*
 * Turns a chart request (symbol, interval code, start and stop dates) into text chunks pushed onto
 * a shared queue. GetChart picks one of three fetchers by sInterval. Daily, weekly and monthly
 * bars come from an HTTP download parsed as CSV lines. Minute bars and ticks come from the
 * ddfplus.Historical.Client request classes. Each fetcher builds sBars as an "R=" header line,
 * then one "r=" line per record with a seconds count from GetUTCTime, and ends with a "z=" line.
 * Every 2000 records the text so far is enqueued under the queue's SyncRoot lock and sBars
 * restarts empty, so a consumer sees the chart in pieces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Globalization;
using ddfplus.Historical.Client;
using SyviRel;

namespace BarChart
{    
    public class RequestChart
    {
       // Username and password for the Barchart service.
       public string sUsername;
       public string sPassword;
       
       // Relays which chart request we have to satisfy.
       public string sSymbol;
       /// <summary>
       /// Written into the header line "R=&lt;sEnsign&gt;,&lt;sInterval&gt;" that opens every
       /// chart.
       /// </summary>
       public string sEnsign;
       /// <summary>
       /// Selects the fetcher in GetChart: "1" minute, "T" tick, "D", "W" or "M" history; any other
       /// value enqueues nothing.
       /// </summary>
       public string sInterval;
       public DateTime dtStartDateTime;
       public DateTime dtStopDateTime;

       // These are the Barchart and Ensign tick outputs.
       public string sBars;

       /// <summary>
       /// Its separators are set in GetChart, so the fetchers must run through GetChart for prices
       /// to format with a dot whatever the thread culture.
       /// </summary>
       NumberFormatInfo us_format = new NumberFormatInfo();

       // Used to calculate a UTC time from a Date.
       public DateTime dt1970 = new DateTime(1970, 1, 1);       

       public void GetChart(ref Queue data)
       {
           us_format.NumberDecimalSeparator = ".";
           us_format.NumberGroupSeparator = ",";

           if( sInterval == "1")
           {
               RequestMinute(ref data);
           }
           if( sInterval == "T")
           {
               RequestTick(ref data);
           }
           if( sInterval == "D" || sInterval == "W" || sInterval == "M")
           {
               RequestHistory(ref data);
           }
           return;
       }

       /// <summary>
       /// Adds six hours, takes one off again when the shifted time is in daylight saving time by
       /// the local zone rules, then counts whole seconds since 1970-01-01, truncating fractions.
       /// Example: 1970-01-01 00:00 outside daylight saving gives 21600.
       /// </summary>
       public long GetUTCTime(DateTime dt)
       {
           long lUTC = 0;

           try
           {
               dt = dt.AddHours(6);
               if (dt.IsDaylightSavingTime())
                   dt = dt.AddHours(-1);

               lUTC = (dt.Ticks - dt1970.Ticks) / TimeSpan.TicksPerSecond;
           }
           catch
           {
               lUTC = 0;
               // The zero is never returned; the exception reaches the caller, where each
               // fetcher's outer catch ends its record loop.
               throw;
           }
           return lUTC;
       }

       private void RequestHistory(ref Queue data)
       {
           int day, month, year;
           string date;

           string monthlydailybarchart;
           string url;

           int iter = 0;

           url = "http://datasrv.ddfplus.com/isv/data.htx";
           url += "?username=" + Uri.EscapeDataString(sUsername ?? "");
           url += "&password=" + Uri.EscapeDataString(sPassword ?? "");
           url += "&symbol=" + Uri.EscapeDataString(sSymbol ?? "");
           // Dates go out as two-digit month, day and year, so the time of day is dropped.
           url += "&startdate=" + dtStartDateTime.ToString("MMddyy");
           url += "&enddate=" + dtStopDateTime.ToString("MMddyy");
           if (sInterval == "M")
               url += "&data=monthlycontinue";
           else if (sInterval == "W")
               url += "&data=weeklycontinue";
           else if (sInterval == "D")
               url += "&data=dailycontinue";
           else
               return;
           url += "&volume=contract";

           try
           {
               using (WebClient RequestClient = new WebClient())
               {
                   monthlydailybarchart = RequestClient.DownloadString(url);
               }
           }
           catch
           {
               // A failed download still ends the chart, with no rows.
               monthlydailybarchart = "";
           }

           monthlydailybarchart += "\r\n";
           try
           {
               // R=AAVEC,1
               sBars = "R=" + sEnsign + "," + sInterval + "\r\n";

               foreach (string line in monthlydailybarchart.Split('\n'))
               {
                   string tempsplit = line;

                   // Cuts at the first carriage return; a line that starts with one keeps it and
                   // then fails the field count.
                   int tempeol = tempsplit.IndexOf('\r');
                   if( tempeol > 0 )
                       tempsplit = tempsplit.Remove( tempeol );
                   
                   string[] split = tempsplit.Split(',');
                   // Rows need at least six fields: field 1 a month/day/year date, fields 2 to 5
                   // open, high, low and close passed on as raw text, field 6 the volume if
                   // present. Shorter lines, including empty ones, are skipped.
                   if (split.Length >= 6)
                   {
                       date = split[1];
                       // Keep iterating through the file until we have a valid date list.
                       string[] datearray = date.Split('/');
                       if (datearray.Length >= 3)
                       {
                           try
                           {
                               month = Convert.ToInt32(datearray[0]);
                               day = Convert.ToInt32(datearray[1]);
                               year = Convert.ToInt32(datearray[2]);
                           }
                           catch
                           {
                               // A date part that is not a number ends the method at once, so the
                               // rows built since the last enqueue and the closing "z=" line are
                               // not queued.
                               return;
                           }

                           // One millisecond past midnight; GetUTCTime drops it when it truncates
                           // to whole seconds.
                           DateTime time = new DateTime(year, month, day, 0, 0, 0, 1);

                           date = Convert.ToString(GetUTCTime(time));
                           sBars += "r=";
                           sBars += date + ",";
                           sBars += split[2] + ",";
                           sBars += split[3] + ",";
                           sBars += split[4] + ",";
                           sBars += split[5] + ",";
                           
                           // Volume may be missing; default it to zero.
                           if (split.Length > 6)
                               sBars += split[6] + "\r\n";
                           else
                               sBars += "0\r\n";

                           // Only this fetcher closes a full 2000-row chunk with "Z="; the minute
                           // and tick fetchers enqueue their chunks without it.
                           if (++iter >= 2000)
                           {
                               sBars += "Z=\r\n";
                               iter = 0;

                               lock (data.SyncRoot)
                               {
                                   data.Enqueue(sBars);
                               }
                                sBars = "";
                           }
                       }

                   }
               }
           }
           catch { }

           // Reached both on the normal path and after an exception caught above, so the rows
           // built so far are queued with the final marker.
           sBars += "z=\r\n";
           lock (data.SyncRoot)
           {
               data.Enqueue(sBars);
           }
       }

       /// <summary>
       /// Sends one minute-bar request for the whole start-to-stop range, with a timeout of 30, CSV
       /// format and the "normalizetimestamps" property set, and formats open, high, low and close
       /// with us_format.
       /// </summary>
       private void RequestMinute(ref Queue data)
       {
           Request request;

           if (sInterval == "1")
           {
               request = new MinuteRequest();
               ((MinuteRequest)request).Interval = 1;
           }
           else
               return;

           int iter = 0;

           try
           {
               request.Username = sUsername;
               request.Password = sPassword;
               request.Symbol = sSymbol;
               request.Timeout = 30;

               request.Start = dtStartDateTime;
               request.End = dtStopDateTime;

               request.DownloadFormat = DownloadFormat.CSV;

               request.Properties["normalizetimestamps"] = true;

               // R=AAVEC,1
               sBars = "R=" + sEnsign + "," + sInterval + "\r\n";
               List<IRecord> list = request.GetResponse();

               // The foreach casts each record to IMinute; a record of another type throws and
               // ends the loop through the outer catch.
               foreach (IMinute minute in list)
               {
                   // r=1234567890,1.1,1.2,1.3,1.4,60
                   sBars += "r=";
                   sBars += Convert.ToString( GetUTCTime( minute.Timestamp )) + ",";
                   sBars += minute.Open.ToString(us_format) + ",";
                   sBars += minute.High.ToString(us_format) + ",";
                   sBars += minute.Low.ToString(us_format) + ",";
                   sBars += minute.Close.ToString(us_format) + ",";
                   sBars += minute.Volume + "\r\n";

                   if (++iter >= 2000)
                   {
                       iter = 0;
                       lock (data.SyncRoot)
                       {
                           data.Enqueue(sBars);
                       }
                       sBars = "";
                   }
               }

           }
           catch { }

           // The end marker follows the rows that came, also when the request failed.
           sBars += "z=\r\n";
           lock (data.SyncRoot)
           {
               data.Enqueue(sBars);
           }
       }

       /// <summary>
       /// Splits the range into calendar days and sends one tick request per day, each with only
       /// Start set to that day's midnight, reusing one request object. Example: start Monday 15:00
       /// and stop Wednesday 09:00 give ts.Days = 2 and three requests, for Monday, Tuesday and
       /// Wednesday.
       /// </summary>
       private void RequestTick(ref Queue data)
       {
           Request request = null;
           bool bFirstLoop = true;
           
           // Counted across all days, so a 2000-row chunk can span a day boundary.
           int iter = 0;

           if (sInterval == "T")
           {
               request = new TickRequest();
           }
           else
               return;

           TimeSpan ts = dtStopDateTime.Date - dtStartDateTime.Date;

            DateTime dtLoop = new DateTime(dtStartDateTime.Year, dtStartDateTime.Month, dtStartDateTime.Day, 0, 0, 0);
           
           try
           {
               for (int i = 0; i <= ts.Days; i++)
               {
                    request.Username = sUsername;
                    request.Password = sPassword;
                    request.Symbol = sSymbol;
                    request.Timeout = 30;
                    request.Start = dtLoop;
                    request.DownloadFormat = DownloadFormat.CSV;
                    request.Properties["normalizetimestamps"] = true;

                    dtLoop = dtLoop.AddDays(1);

                   // R=AAVEC,1
                    List<IRecord> list;

                    string sPriceString, sVolumeString;

                    // The "R=" header is written once, before the first day's records, not once
                    // per day.
                    if (bFirstLoop)
                   {
                       bFirstLoop = false;
                       sBars = "R=" + sEnsign + "," + sInterval + "\r\n";
                   }

                   list = request.GetResponse();

                   foreach (ITick tick in list)
                   {
                       // r=1234567890,1.1,1234
                       sBars += "r=";
                       sBars += Convert.ToString(GetUTCTime(tick.Timestamp)) + ",";
                       sPriceString = tick.Price.ToString(us_format);
                       sVolumeString = tick.Size.ToString(us_format);
                       // Strips any comma from the formatted numbers so each stays a single field
                       // of the comma-separated row.
                       sPriceString = sPriceString.Replace(",", "");
                       sVolumeString = sVolumeString.Replace(",", "");
                       sBars += sPriceString + ",";
                       sBars += sVolumeString + "\r\n";

                       if (++iter >= 2000)
                       {
                           iter = 0;
                           lock (data.SyncRoot)
                           {
                               data.Enqueue(sBars);
                           }
                           sBars = "";
                       }
                   }
               }

           }
           catch { }

           // The end marker follows the rows that came, also when the request failed.
           sBars += "z=\r\n";
           lock (data.SyncRoot)
           {
               data.Enqueue(sBars);
           }
       }
    }
}
