/*
 * Turns a symbol's tick time into a "U=" line of seconds since 1970, keeping the last such time in
 * a static field shared by all instances.
 */
using System;

namespace SyviRel
{
    public class FeedTime
    {
        static DateTime dt1970 = new DateTime(1970, 1, 1);
        static DateTime dtTickTime;

        public string SetTime(Symbol s)
        {
            // If a normal trade or quote time, set the new exchange time.
            if (s.dtTickTime.Year > 1)
            {
                // Reached only for years above 1, so a default DateTime yields an empty string.
                dtTickTime = s.dtTickTime;
                return "U=" + GetUTCTime(dtTickTime).ToString() + "\r\n";
            }
            return "";
        }

        long GetUTCTime(DateTime dt)
        {
            long lUTC = 0;

            try
            {
                // Example: 1970-01-01 00:00 becomes 3600.
                dt = dt.AddHours(1);
                
                // Ticks at UTC - Ticks at 1/1/1970 = Difference
                // Equate a tick value to a second value by dividing 10,000,000
                lUTC = (dt.Ticks - dt1970.Ticks) / TimeSpan.TicksPerSecond;
            }
            catch
            {
                lUTC = 0;
                throw;
            }
            return lUTC;
        }
    }
}
