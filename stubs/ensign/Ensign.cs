// Stand-in for Ensign's sending side. Under Mono no WM_COPYDATA message reaches a window from
// another process, so this runs EDS.exe's own entry point in this process, and sends each line of
// its standard input to the EDS window as one WM_COPYDATA message, handed to the window's WndProc
// on the window's own thread. With the argument E10 each message carries dwData 433494437, else 0.
// It ends as EDS.exe does, when the EDS window has closed.
// Usage: Ensign.exe [E10] < commands
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using EDS;

namespace Ensign
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            IntPtr dwData = (IntPtr)(args.Length > 0 && args[0] == "E10" ? 433494437 : 0);
            // In the background, so that input does not keep the process once the window has closed.
            Thread sender = new Thread(() => Send(dwData));
            sender.IsBackground = true;
            sender.Start();
            typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
        }

        static void Send(IntPtr dwData)
        {
            while (Application.OpenForms.Count == 0 || !Application.OpenForms[0].IsHandleCreated)
            {
                Thread.Sleep(100);
            }
            Form window = Application.OpenForms[0];
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Form1.NativeMethods.CopyDataStruct cd = new Form1.NativeMethods.CopyDataStruct();
                cd.dwData = dwData;
                cd.lpData = line;
                cd.iLength = line.Length + 1;
                IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(cd));
                Marshal.StructureToPtr(cd, p, false);
                window.Invoke((MethodInvoker)(() => wndProc.Invoke(window, new object[] { Message.Create(window.Handle, Form1.NativeMethods.WM_COPYDATA, IntPtr.Zero, p) })));
                Marshal.DestroyStructure(p, typeof(Form1.NativeMethods.CopyDataStruct));
                Marshal.FreeHGlobal(p);
            }
        }
    }
}
