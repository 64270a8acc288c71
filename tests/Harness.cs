/*
 * Runs the EDS main form under xUnit with one shared STA thread that owns every form. Calls from
 * tests are marshalled onto that thread through a hidden control, with a timeout so that a blocked
 * thread fails the test instead of hanging it. Servers starts the local feed server once and
 * points DDFPLUS_SERVER and http_proxy at its ports before any form exists. Windows writes the
 * window files named by EDS_WINDOWS. Eds sends WM_COPYDATA commands straight into WndProc and
 * reads private Form1 state by reflection. Parallel tests are turned off because the environment
 * variables, the data folder and the UI thread are shared by the whole process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EDS.Tests
{
    // One UI thread for the whole run: every form is made, shown and driven on it.
    public static class Ui
    {
        /// <summary>
        /// Set up the first time Ui is used, and Start returns only once the control's handle
        /// exists, so InvokeRequired and BeginInvoke work from the first call.
        /// </summary>
        static readonly Control host = Start();

        static Control Start()
        {
            Control control = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread t = new Thread(() =>
            {
                // An exception that escapes a handler fails the test that waits on it, with no dialog.
                Application.ThreadException += (sender, e) => Console.WriteLine("UI thread: " + e.Exception);
                control = new Control();
                control.CreateControl();
                // Set only after CreateControl, because BeginInvoke on a control that has no
                // handle fails.
                ready.Set();
                Application.Run();
            });
            // A background thread, so its message loop does not keep the test process alive after
            // the run.
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ready.WaitOne();
            return control;
        }

        public static T Run<T>(Func<T> f)
        {
            // Already on the UI thread, as when Box calls Get inside its own Run, so f runs
            // directly; queuing it and then waiting would deadlock.
            if (!host.InvokeRequired)
            {
                return f();
            }
            IAsyncResult r = host.BeginInvoke(f);
            // Gives up after 20 seconds. EndInvoke hands back f's result, or rethrows what f
            // threw.
            if (!r.AsyncWaitHandle.WaitOne(20000))
            {
                throw new TimeoutException("The UI thread is blocked (a modal box?)");
            }
            return (T)host.EndInvoke(r);
        }

        public static void Run(Action a)
        {
            Run<bool>(() => { a(); return true; });
        }

        public static bool Wait(Func<bool> condition)
        {
            // 150 tries with a 100 ms sleep between them, about 15 seconds plus the time the
            // checks take. Each check runs on the UI thread.
            for (int i = 0; i < 150; i++)
            {
                if (Run(condition))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }
    }

    // The stand-in servers, one for the run, fed from a folder that the tests write.
    public static class Servers
    {
        public static readonly string Data = Folder("data");
        public static readonly FeedServer.Server Server = Start();

        static FeedServer.Server Start()
        {
            FeedServer.Server server = new FeedServer.Server(Data);
            // The ports are read back from FeedPort and HttpPort after Start rather than fixed
            // here.
            server.Start(0, 0);
            Environment.SetEnvironmentVariable("DDFPLUS_SERVER", "127.0.0.1:" + server.FeedPort);
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.HttpPort + "/");
            return server;
        }

        public static string Folder(string name)
        {
            // Each call makes a fresh root under the temp folder from eight hex digits of a new
            // Guid, so Data and each Windows instance never share files.
            string path = Path.Combine(Path.GetTempPath(), "eds-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8), name);
            Directory.CreateDirectory(path);
            return path;
        }

        // A loopback port that nothing listens on.
        public static int ClosedPort()
        {
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            // The port is read while the listener holds it, then released.
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            return port;
        }

        public static void Write(string file, params string[] lines)
        {
            // Replaces the whole file in Data, one array element per line.
            File.WriteAllLines(Path.Combine(Data, file), lines);
        }
    }

    // The other programs' windows, as the User32 stand-in sees them.
    public class Windows
    {
        public readonly string Path = Servers.Folder("windows");

        public Windows(params string[] titles)
        {
            // A process-wide setting, so the Windows instance made last is the one EDS sees.
            Environment.SetEnvironmentVariable("EDS_WINDOWS", Path);
            for (int i = 0; i < titles.Length; i++)
            {
                // Each file starts as the title plus a newline. For titles "A" and "B", file 101
                // holds "A\n" and file 102 holds "B\n".
                File.WriteAllText(PathOf(i), titles[i] + "\n");
            }
        }

        // The file of the i-th window: its handle is 101 + i.
        public string PathOf(int i)
        {
            return System.IO.Path.Combine(Path, (101 + i).ToString());
        }

        public string Received(int i)
        {
            return File.ReadAllText(PathOf(i));
        }
    }

    // A Form1 shown on the UI thread; the test plays the Ensign side through WndProc.
    public class Eds : Form1, IDisposable
    {
        public static readonly string DatFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "ExceptionSymbols.dat");

        // The form loads its exception symbols from the file beside the executable at start.
        public static Eds Open(string exceptions = "")
        {
            // Reading Servers.Server forces Servers to initialise, so DDFPLUS_SERVER and
            // http_proxy are set before the form is built.
            object server = Servers.Server;
            // Rewritten on every Open. The default writes an empty file.
            File.WriteAllText(DatFile, exceptions);
            return Ui.Run(() => { Eds f = new Eds(); f.Show(); return f; });
        }

        public void Command(string s)
        {
            Ui.Run(() =>
            {
                NativeMethods.CopyDataStruct cd = new NativeMethods.CopyDataStruct();
                cd.lpData = s;
                // The length counts the terminating null. dwData stays zero.
                cd.iLength = s.Length + 1;
                IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(cd));
                Marshal.StructureToPtr(cd, p, false);
                Message m = Message.Create(Handle, NativeMethods.WM_COPYDATA, IntPtr.Zero, p);
                // Runs synchronously on the UI thread, and the block is freed only after WndProc
                // returns, so nothing may keep p past this call.
                WndProc(ref m);
                Marshal.DestroyStructure(p, typeof(NativeMethods.CopyDataStruct));
                Marshal.FreeHGlobal(p);
            });
        }

        public T Get<T>(string field)
        {
            // A field name that does not exist makes GetField return null, and GetValue then
            // throws; the exception reaches the caller through EndInvoke.
            return Ui.Run(() => (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this));
        }

        public string Box(string control)
        {
            return Ui.Run(() => Get<Control>(control).Text);
        }

        public List<string> Items(string control)
        {
            return Ui.Run(() =>
            {
                List<string> items = new List<string>();
                // Only lbEnsign is read as a ListBox; any other name is cast to a ComboBox.
                IList list = control == "lbEnsign" ? (IList)Get<ListBox>(control).Items : Get<ComboBox>(control).Items;
                foreach (object o in list)
                {
                    items.Add(o.ToString());
                }
                return items;
            });
        }

        public object Call(string method, params object[] args)
        {
            // An exception from the method arrives wrapped in TargetInvocationException.
            return Ui.Run(() => typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, args));
        }

        public bool WaitFor(Func<bool> condition)
        {
            return Ui.Wait(condition);
        }

        public new void Dispose()
        {
            // Off the UI thread: a trace that is being written holds Trace's lock until the UI
            // thread has appended it.
            foreach (TraceListener l in new ArrayList(Trace.Listeners))
            {
                // Matched by type name.
                if (l.GetType().Name == "MyTraceListener")
                {
                    Trace.Listeners.Remove(l);
                }
            }
            Ui.Run(() =>
            {
                // Closing the main form would end the program, and its timers with it.
                Get<System.Windows.Forms.Timer>("timer").Enabled = false;
                Get<System.Windows.Forms.Timer>("qtimer").Enabled = false;
                // Skips closing a form that is already disposed, so a second Dispose only stops
                // the timers.
                if (!IsDisposed)
                {
                    typeof(Form1).GetField("bConfirmExit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, false);
                    Close();
                }
            });
        }
    }
}
