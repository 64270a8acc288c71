/*
 * Runs Form1 as a single instance per caption by holding a named mutex while the app runs.
 */
using System;
using System.Windows.Forms;

namespace EDS
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            bool createdNew;

            string executablePath = Application.ExecutablePath.ToUpper();
            string caption;
            // Upper-casing the path makes the match case-insensitive; C:\APPS\EDS.EXE gives "EDS",
            // any other name "TDS".
            if (executablePath.IndexOf("EDS.EXE") > 0)
            {
                caption = "EDS";
            }
            else
            {
                caption = "TDS";
            }
            // A second launch with the same caption gets createdNew false and exits.
            System.Threading.Mutex instanceCheckMutex = new System.Threading.Mutex(true, caption, out createdNew);
            if (!createdNew)
            {
                MessageBox.Show("Another instance of " + caption + " is already running.");
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
            // Keeps the mutex reachable until Run returns, so collection can't free it early.
            GC.KeepAlive(instanceCheckMutex);
        }
    }
}
