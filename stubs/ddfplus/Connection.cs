// Stand-in: a replacement for the ddfplus client library's Connection, written from what EDS calls.
// It holds the login and the settings that the Client reads, and tells each connect and disconnect.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;

namespace ddfplus
{
    public static class Connection
    {
        public delegate void StatusChangeEventHandler(object sender, ddfplus.Net.StatusChangeEventArgs e);

        public static event StatusChangeEventHandler StatusChange;

        public static string Username;
        public static string Password;

        // Settings by name: traceinfo and traceerrors turn on the Client's tracing.
        public static Hashtable Properties = new Hashtable();

        internal static void OnStatusChange(object sender, string sStatus)
        {
            Trace("traceinfo", "Status: " + sStatus);
            StatusChangeEventHandler handler = StatusChange;
            if (handler != null)
            {
                handler(sender, new ddfplus.Net.StatusChangeEventArgs(sStatus));
            }
        }

        // The writes go out from a thread of their own: a listener that hands its text to the UI
        // thread (MyTraceListener) holds Trace's lock while that thread appends it, so a caller on
        // the UI thread must not wait for that lock.
        static readonly BlockingCollection<Action> traces = StartTraces();

        static BlockingCollection<Action> StartTraces()
        {
            BlockingCollection<Action> queue = new BlockingCollection<Action>();
            Thread writer = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) { try { a(); } catch (Exception) { } } });
            writer.IsBackground = true;
            writer.Start();
            return queue;
        }

        // Writes through System.Diagnostics.Trace when the setting of that name is true.
        internal static void Trace(string sSetting, string sMessage)
        {
            if (!(Properties[sSetting] is bool) || !(bool)Properties[sSetting])
            {
                return;
            }
            if (sSetting == "traceerrors")
            {
                traces.Add(() => System.Diagnostics.Trace.TraceError("ddfplus: " + sMessage));
            }
            else
            {
                traces.Add(() => System.Diagnostics.Trace.TraceInformation("ddfplus: " + sMessage));
            }
        }
    }
}

namespace ddfplus.Net
{
    public class StatusChangeEventArgs : EventArgs
    {
        public string NewStatus;

        public StatusChangeEventArgs(string sStatus)
        {
            NewStatus = sStatus;
        }
    }
}
