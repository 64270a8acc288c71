/*
 * Bridges text commands and market quotes between this form and other top-level windows, using
 * WM_COPYDATA in both directions and a ddfplus.Client for the data. Commands, client events, chart
 * threads and PacketizeQuote each put their work on one of the Queue fields under its SyncRoot.
 * The 150 ms qtimer then drains those queues on the UI thread in a fixed order. Formatted updates
 * go to every window handle listed in cmbHandles while Send It is checked. The SyviRel.Symbols
 * table holds subscription state, mirrored in lbEnsign, and the exception-symbol box is loaded
 * from and saved to a file beside the executable.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;

using ddfplus;

namespace EDS
{
  /// <summary>
  /// Other threads pass their results to the form through the Queue fields below, which the qtimer
  /// handler drains on the UI thread.
  /// </summary>
  public class Form1 : System.Windows.Forms.Form
  {
    /// <summary>
    /// Declarations of the user32 functions used to find peer windows and to exchange WM_COPYDATA
    /// messages with them.
    /// </summary>
    public class NativeMethods
    {
      /// <summary>
      /// Message number for WM_COPYDATA; WndProc receives it and SendIt sends it.
      /// </summary>
      public const int WM_COPYDATA = 0x4A;

      [DllImport("User32", EntryPoint = "FindWindow")]
      public static extern IntPtr FindWindow(string lpClassName, string lpWindowName );

      [DllImport("User32", EntryPoint = "IsWindow")]
      public static extern bool IsWindow(IntPtr hWnd);

      /// <summary>
      /// The struct is passed by ref, so the marshaler builds the native struct and its string
      /// buffer for the length of the call; SendMessage does not return until the receiving window
      /// has handled the message.
      /// </summary>
      [DllImport("User32", EntryPoint = "SendMessage")]
      public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref CopyDataStruct lParam );

        // The callback that EnumWindows calls once for each top-level window.
        public delegate bool IECallback(int hWnd, int lParam);

        /// <summary>
        /// EnumWindows calls the callback synchronously for each top-level window before it
        /// returns, and stops early if the callback returns false.
        /// </summary>
        [DllImport("User32", EntryPoint = "EnumWindows")]
        public static extern int EnumWindows(IECallback callback, int lParam);

        /// <summary>
        /// Copies at most nMaxCount characters of the window title into s, so the caller must size
        /// s first.
        /// </summary>
        [DllImport("User32", EntryPoint = "GetWindowText")]
        public static extern void GetWindowText(int h, StringBuilder s, int nMaxCount);

        [DllImport("User32", EntryPoint = "GetClassName")]
        public static extern void GetClassName(int h, StringBuilder s, int nMaxCount);

        //  Let's us specify the data to be sent to the target window
        public struct CopyDataStruct
        {
        /// <summary>
        /// Numeric tag the receiver reads to tell kinds of payload apart; SendIt sets it from
        /// sName, and WndProc checks incoming messages for one value.
        /// </summary>
        public IntPtr dwData;
        /// <summary>
        /// Byte count of the payload; SendIt includes the terminating null, so "ABC" gives 4.
        /// </summary>
        public int iLength;
        /// <summary>
        /// Marshals the string as a null-terminated ANSI buffer, which the receiving side reads
        /// through the pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData; 
        }
    }

    /// <summary>
    /// Build flavour; bIsES10 starts true only when this is "E10", and GetVersionAndPath chooses
    /// window titles from it.
    /// </summary>
    private static string sEDSType = "EW";

    // Added to support multiple Ensign handles
    private IntPtr hEnsign = IntPtr.Zero;

    private IntPtr hTBytes = IntPtr.Zero;

    /// <summary>
    /// Slow timer (1 s) that drives the clock display and the deferred subscription check.
    /// </summary>
    private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
    /// <summary>
    /// Fast timer (150 ms) that drains every queue on the UI thread.
    /// </summary>
    private System.Windows.Forms.Timer qtimer = new System.Windows.Forms.Timer();

    // Used for enumerating windows
    private static IntPtr hEnum = IntPtr.Zero;
    /// <summary>
    /// Last window seen by EnumWindowCallback; it is static because the callback is static.
    /// </summary>
    private static IntPtr hWindow = IntPtr.Zero;

    /// <summary>
    /// Command text from WM_COPYDATA is queued here, so commands run from the timer rather than
    /// inside the sender's SendMessage call.
    /// </summary>
    System.Collections.Queue instructions = new System.Collections.Queue();

    /// <summary>
    /// SyviRel.Symbol items built by PacketizeQuote, consumed by ProcessSymbols.
    /// </summary>
    System.Collections.Queue queue = new System.Collections.Queue();
    /// <summary>
    /// Log lines from non-UI threads, already timestamped; ProcessLog writes them unchanged.
    /// </summary>
    System.Collections.Queue log = new System.Collections.Queue();
    /// <summary>
    /// Timestamp strings from the client; ProcessPulse shows only the newest of each pass.
    /// </summary>
    System.Collections.Queue pulse = new System.Collections.Queue();
    /// <summary>
    /// Chart strings that BarChart.RequestChart fills on worker threads; ProcessHistory sends them
    /// on.
    /// </summary>
    System.Collections.Queue data = new System.Collections.Queue();

    System.Collections.Queue queueQuote = new System.Collections.Queue();

    /// <summary>
    /// Table of subscribed symbols; it turns each update into the text to send and builds the
    /// subscription list.
    /// </summary>
    SyviRel.Symbols symbols = new SyviRel.Symbols();

    /// <summary>
    /// Shared number format set up in the constructor, so prices are printed with "." whatever the
    /// machine's culture.
    /// </summary>
    public static System.Globalization.NumberFormatInfo us_format = new NumberFormatInfo();

    /// <summary>
    /// False only between an 'E' command and the next close attempt, and skips the exit
    /// confirmation.
    /// </summary>
    bool bConfirmExit = true;
    /// <summary>
    /// Instance field initialised before the constructor body runs; WndProc also sets it when a
    /// message carries one particular dwData value.
    /// </summary>
    bool bIsES10 = (sEDSType == "E10");          // Setting for command line

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.CheckBox cbAutoExit;
    private System.Windows.Forms.CheckBox cbSendIt;
    private System.Windows.Forms.CheckBox cbLogIt;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.ListBox lbEnsign;
    private System.Windows.Forms.TextBox edtQueue;
    private System.Windows.Forms.TextBox edtPath;
    private System.Windows.Forms.TextBox edtVersion;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.TextBox edtTime;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox edtReconnect;
    private System.Windows.Forms.Label lblReconnect;
    private System.Windows.Forms.TextBox edtAccount;
    private System.Windows.Forms.Label lblAccount;
    private System.Windows.Forms.TextBox edtPassword;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox edtUsername;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.CheckBox cbShowData;
    private System.Windows.Forms.TextBox edtSymbol;
    private System.Windows.Forms.TextBox edtPrice;
    private System.Windows.Forms.CheckBox cbTestIt;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.TextBox edtPulse;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.CheckBox cbShowRefresh;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.TextBox edtLog;
    private System.Windows.Forms.TextBox edtExceptions;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Button btnSave;
    private System.Windows.Forms.Button btnEnum;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ComboBox cmbHandles;

    /// <summary>
    /// Upper-cased executable name, replaced by "TDS" or "EDS" in GetVersionAndPath; it picks the
    /// dwData tag in SendIt and is passed to symbols.Add.
    /// </summary>
    private string sName;
    private ddfplus.Client _client;
    private static StringBuilder sbName;
    private static StringBuilder sbClass;
    /// <summary>
    /// Counters read by CheckSymbols, which subscribes once iSymbolsAdded has not changed between
    /// two ticks.
    /// </summary>
    private int iSymbolsAdded;
    private int iSymbolsCount;
    /// <summary>
    /// Queue statistics shown in edtQueue: the current backlog, the highest backlog seen and the
    /// sum of backlogs over all passes.
    /// </summary>
    private int iQueueNow;
    private int iQueueMax;
    private int iQueueTot;
    /// <summary>
    /// Set by an 'L' command and cleared by 'C'; AddSymbol ignores single symbols until a full list
    /// has arrived.
    /// </summary>
    private bool bListReceived;

    /////////////////////////////////////////
    //
    //  Constructor
    //
    public Form1()
    {
      // Must come first, because every later step writes to controls it creates.
      InitializeComponent();

      GetVersionAndPath();
      // Fills edtExceptions from the file before any command arrives, so the first list is already
      // filtered.
      LoadExceptionSymbols();

      us_format.NumberDecimalSeparator = ".";
      us_format.NumberGroupSeparator = ",";
      us_format.NegativeSign = "-";

      timer.Interval = 1000;
      timer.Tick += new EventHandler(OnTimer);
      timer.Enabled = true;

      qtimer.Interval = 150;
      qtimer.Tick += new EventHandler(OnQTimer);
      qtimer.Enabled = true;

      // Runs minimized unless a debugger is attached.
      if (!System.Diagnostics.Debugger.IsAttached)
      {
        WindowState = FormWindowState.Minimized;
      }
    }

    /////////////////////////////////////////
    //
    //  Dispose
    //
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }


    /////////////////////////////////////////
    //
    //  On Timer
    //
    private void OnTimer(object sender, EventArgs eArgs)
    {
      // Stops the timer during the pass so a second Tick cannot start while this one runs if
      // messages are pumped meanwhile; the timer restarts at the end.
      timer.Enabled = false;
      SetTime();
      CheckSymbols();
      timer.Enabled = true;

    }


    /////////////////////////////////////////
    //
    //  MyMaxInt
    //
    private int MyMaxInt(int i1, int i2)
    {
      if (i1 > i2)
      {
        return i1;
      }
      return i2;
    }

    /////////////////////////////////////////
    //
    //  Process Symbols
    //
    private void ProcessSymbols()
    {
      string buf = "";
      string sBuffer, s;
      int i;
      SyviRel.Symbol sym;

      // ------- Track Queue Size -------
      lock (queue.SyncRoot)
      {
        iQueueNow = queue.Count;
        // Example: backlogs of 3, 7 and 2 over three passes give Max 7 and Total 12.
        iQueueMax = MyMaxInt(iQueueNow, iQueueMax);
        iQueueTot += iQueueNow;
      }
      // The total uses unchecked int arithmetic, so after a long run it can wrap negative; it then
      // restarts at zero.
      if (iQueueTot < 0)
      {
        iQueueTot = 0;
      }
      // --------------------------------

      try
      {
        buf = buf + "Queue: " + String.Format("{0,3}", iQueueNow);
        // "{0:0,0}" groups thousands and prints at least two digits, so 7 shows as "07" and 12345
        // as "12,345".
        buf = buf + "  Max: " + String.Format("{0:0,0}", iQueueMax);
        buf = buf + "  Total: " + String.Format("{0:0,0}", iQueueTot);
      }
      catch
      {
        buf = "ERROR";
        throw;
      }
      edtQueue.Text = buf;

      sBuffer = "";
      s = "";
      // Only the items counted above are dequeued, and anything PacketizeQuote adds meanwhile
      // waits for the next pass. Each Dequeue takes the lock separately, so producers are held up
      // only briefly.
      i = iQueueNow;
      while (i > 0)
      {
        i--;
        lock (queue.SyncRoot)
        {
          sym = (SyviRel.Symbol)queue.Dequeue();
        }
        // For the symbol typed in edtSymbol, the update text is also logged when Test It is
        // checked; every other symbol is only updated.
        if (sym.sSymbol == edtSymbol.Text)
        {
          s = symbols.Update(sym);
          if (cbTestIt.Checked)
          {
            LogIt(s);
          }
          sBuffer = s;
        }
        else
        {
          sBuffer = symbols.Update(sym);
        }

        // An empty result from Update means there is nothing to send.
        if (sBuffer.Length > 0)
        {
          SendIt(sBuffer);
        }

      }


    }

    /////////////////////////////////////////
    //
    //  Process Quotes
    //
    private void ProcessQuotes()
    {

      int iCnt = 0;
      int i;

      ddfplus.Quote quote;


      // --------------------------------
      lock (queueQuote)
      {
        // The count is read once, so only quotes present at this point are handled in this pass.
        iCnt = queueQuote.Count;
      }

      for(i=0;i<iCnt;i++)
      {
        lock (queueQuote)
        {
          quote = (ddfplus.Quote)queueQuote.Dequeue();
        }
        PacketizeQuote(quote);

      }


    }

    /////////////////////////////////////////
    //
    //  Process Log
    //
    private void ProcessLog()
    {
      string s;

      // Writes straight to edtLog rather than through LogIt, so the Log It box does not filter
      // these lines, and they keep the time stamped when they were queued.
      lock (log.SyncRoot)
      {
        while (log.Count != 0)
        {
          s = (string)log.Dequeue();
          edtLog.AppendText(string.Format("{0}\r\n", s));
        }
      }

    }

    /////////////////////////////////////////
    //
    //  Process Instructions
    //
    private void ProcessInstructions()
    {
      string line;


      // The loop re-reads Count, so a command queued while an earlier one runs is handled in the
      // same pass.
      lock (instructions.SyncRoot)
      {
        while (instructions.Count != 0)
        {
          line = (string)instructions.Dequeue();
          OnInstruction(line);
        }
      }
    }

    /////////////////////////////////////////
    //
    //  Process History
    //
    //    Sends historical data, such as charts and tick data to sLine
    //
    private void ProcessHistory()
    {
      string s;

      lock (data.SyncRoot)
      {
        // Logs the remaining count before each item, so a chart of three strings logs 3, 2 and 1.
        while (data.Count != 0)
        {
          LogIt("Sending Chart Data: " + data.Count.ToString());
          s = (string)data.Dequeue();
          if (s.Length > 0)
          {
            if (cbShowRefresh.Checked)
            {
              LogIt(s);
            }
            SendIt(s);
          }
        }
      }
    }

    /////////////////////////////////////////
    //
    //  Process Pulse
    //
    private void ProcessPulse()
    {
      string s;

      lock (pulse.SyncRoot)
      {
        // Every queued timestamp is taken, but each overwrites the last, so the box ends up
        // showing the newest non-empty one.
        while (pulse.Count != 0)
        {
          s = (string)pulse.Dequeue();
          if (s.Length > 0)
          {
            edtPulse.Text = s;
          }
        }
      }
    }

    /////////////////////////////////////////
    //
    //  OnQTimer
    //
    private void OnQTimer(object sender, EventArgs eArgs)
    {
      // Same re-entry guard as OnTimer. Quotes become Symbol items before ProcessSymbols drains
      // queue, so an update can go out in the tick it was queued, and commands run only after
      // pending updates are sent.
      qtimer.Enabled = false;
      ProcessQuotes();
      ProcessSymbols();
      ProcessLog();
      ProcessInstructions();
      ProcessHistory();
      ProcessPulse();
      qtimer.Enabled = true;

    }



    /////////////////////////////////////////
    //
    //  WndProc
    //
    protected override void WndProc(ref Message m)
    {
      NativeMethods.CopyDataStruct cd;
      switch (m.Msg)
      {
        // The struct and its string are copied out while the message is handled, since the
        // sender's buffer lasts only for the call. The command itself is left for OnInstruction
        // through the qtimer.
        case NativeMethods.WM_COPYDATA:
          try
          {
            cd = (NativeMethods.CopyDataStruct)m.GetLParam(typeof (NativeMethods.CopyDataStruct));

            // A message with this dwData value turns on E10 handling for the rest of the run;
            // nothing here turns it back off.
            if(cd.dwData == (IntPtr)433494437)
            {
              bIsES10 = true;
            }


            lock (instructions.SyncRoot)
            {
              instructions.Enqueue(cd.lpData);
            }
          }
          catch(Exception e)
          {
            // Logged, then rethrown to the message loop.
            LogIt("Error WndProc: " + e.ToString());
            throw;
          }


          break;
      }
      // Always call base
      base.WndProc(ref m);
    }

    /////////////////////////////////////////
    //
    //  SendIt
    //
    //    Sends a string to Ensign
    private void SendIt(string s)
    {
      // Nothing leaves the form while Send It is unchecked.
      if (!cbSendIt.Checked)
      {
        return;
      }

      NativeMethods.CopyDataStruct cd = new NativeMethods.CopyDataStruct();
      cd.lpData = s;
      cd.iLength = cd.lpData.Length + 1;
      if (sName == "TDS")
      {
        cd.dwData = (IntPtr)0x06;                      // TraderBytes
      }
      else
      {
        cd.dwData = (IntPtr)0x07;                      // Barchart
      }

      string[] s1;
      Int32 i;

      // Each combo entry has the form "handle [title]", written by EnumWindowCallback, and the
      // handle is the text before the first space. The same message goes to every listed window in
      // turn, and each SendMessage waits for that window.
      foreach (string line in cmbHandles.Items)
      {
        s1 = line.Split(' ');   // "1234 [Ensign]"
        try
        {
          i = Convert.ToInt32(s1[0]);
        }
        catch
        {
          // An entry whose first word is not an integer ends the whole send, so windows listed
          // after it get nothing for this update.
          return;
        }
        // hEnsign holds the handle only for this call, and a zero handle is skipped.
        hEnsign = (IntPtr)i;
        if (!hEnsign.Equals(IntPtr.Zero))
        {
          NativeMethods.SendMessage(hEnsign, NativeMethods.WM_COPYDATA, 0, ref cd);
        }
      }


    }

    ///////////////////////////////////////
    //
    private void edtLog_DoubleClick(object sender, EventArgs e)
    {
      edtLog.Clear();
    }

    //////////////////////////////////////
    //
    //  GetCentralDateTimeFromUTCString
    //
    //    int in UTC, need long
    //
    private DateTime GetCentralDateTimeFromUTCString(string sTime)
    {
      // sTime is whole seconds since the Unix epoch. Six hours are subtracted, five in daylight
      // saving time, as RequestChart.GetUTCTime adds them back. For example, 7200 is 02:00 UTC on
      // the epoch day and comes back as 20:00 the day before, with Kind Unspecified.
      DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
      System.Int64 llTime;

      // Convert.ToInt64 throws FormatException for a non-numeric field.
      llTime = Convert.ToInt64(sTime);
      dt = dt.AddSeconds(llTime);

      dt = dt.AddHours(-6);
      // IsDaylightSavingTime treats an Unspecified value as local time, so whether the hour is
      // added depends on this machine's time zone.
      if (dt.IsDaylightSavingTime())
      {
        dt = dt.AddHours(1);
      }
      return dt;
    }


    /////////////////////////////////////
    //
    //  Get Chart
    //
    //    sLine  SYMBOL,INTERVAL,MINSTART,MINSTOP
    //
    //    All numbers are in form 1234567890
    private void GetChart(object obj)
    {
      // Runs on its own thread from RequestChart, where the request may block. Results reach the
      // UI only through the data queue that ProcessHistory drains.
      string sLine = (string)obj;

      string[] s;
      BarChart.RequestChart rc;

      // Expects at least four comma-separated fields, with fewer throwing IndexOutOfRangeException
      // on this thread. Example: "SYM,5,7200,10800" asks for interval 5 from start 7200 to stop
      // 10800.
      s = sLine.Split(',');

      rc = new BarChart.RequestChart();

      rc.sUsername = edtUsername.Text;
      rc.sPassword = edtPassword.Text;
      rc.sSymbol = s[0];
      rc.sInterval = s[1];
      rc.dtStartDateTime = GetCentralDateTimeFromUTCString(s[2]);
      rc.dtStopDateTime = GetCentralDateTimeFromUTCString(s[3]);
      rc.sEnsign = symbols.GetEnsignSymbol(rc.sSymbol);

      // Passed by ref so the request can enqueue its output strings on this form's data queue.
      rc.GetChart(ref data);

    }

    /////////////////////////////////////
    //
    //  RequestChart
    //
    //    sString = REQUEST SYMBOL,INTERVAL,STARTDATETIME,STOPDATETIME
    //    
    //    Times are in UTC
    private void RequestChart(string sLine)
    {
      // Spawn thread and allow blocking
      Thread T = new Thread(new ParameterizedThreadStart(GetChart));
      // Each request gets its own foreground thread, so several charts can load at once without
      // stalling the timers.
      T.Start(sLine);
    }

    /////////////////////////////////////
    //
    //  OnInstruction
    //
    //    Called when we get a WM_COPYDATA message
    private void OnInstruction(object obj)
    {
      // Runs from ProcessInstructions on the UI thread. One message can hold several commands, one
      // per line, and each line starts with a command letter.
      string line = (string)obj;
      string[] s;

      string sCommand;

      // Splitting CRLF text on both characters yields an empty string between them, which the
      // blank-line test skips.
      s = line.Split(new char[2] {  '\r', '\n'} );

      foreach (string s1 in s)
      {
        if (s1.Trim() == "")      // Ignore blank lines
        {
          continue;
        }

        LogIt(s1);

        sCommand = s1;
        // Drops the command letter and the separator after it. A one-letter command leaves an empty
        // line.
        line = s1.Remove(0, Math.Min(2, s1.Length));         // Leaves Account,Username,Password, or Symbol

        // Letters are case-sensitive: 'S' adds a symbol, while 's' only logs the line through
        // RemoveSymbol. 'l' and any unknown letter do nothing. For example, "S ESM0" passes "ESM0"
        // to AddSymbol.
        switch (sCommand[0])
        {
          case 'l':
            break;

          case 'S':
            AddSymbol(line);
            break;

          case 'E':
            MyCloseProgram();
            break;

          case 'C':
            MyConnect(line);
            break;

          case 'L':
            AddSymbolList(line);
            break;

          case 'R':
            RequestChart(line);
            break;

          case 'D':
            MyDisconnect();
            break;

          case 's':
            RemoveSymbol(line);
            break;

        }
      }


    }

    /////////////////////////////////////
    //
    //  My Close Program
    //
    private void MyCloseProgram()
    {
      // Clearing the flag skips the confirmation dialog. If Auto Exit is unchecked the flag stays
      // cleared, so the next manual close also skips the question.
      bConfirmExit = false;
      if (cbAutoExit.Checked)
      {
        Close();
      }
    }

    /////////////////////////////////////
    //
    //  MyConnect
    //
    private void MyConnect(string sLine)
    {
      // A new connection clears the list-received state, so single 'S' commands are ignored until
      // the next 'L'.
      bListReceived = false;

      // Fields 1 to 4 are username, password, account and reconnect, and field 0 is not read.
      // Fewer than five fields throws, which is logged and rethrown.
      string[] s = sLine.Split(',');

      try
      {
        edtUsername.Text = s[1];
        edtPassword.Text = s[2];
        edtAccount.Text = s[3];
        edtReconnect.Text = s[4];
        // Refreshes the target-window list first, so updates go to the windows present now.
        btnEnum.PerformClick();
        MyConnect();
      }
      catch(Exception e)
      {
        LogIt("Error Connecting: " + e.ToString());
        throw;
      }
    }

    /////////////////////////////////////
    //
    //  MyConnect
    //
    private void MyConnect()
    {
      // IsValidUser logs its verdict, and on false nothing is set.
      if(!IsValidUser())
      {
        return;
      }

        // Credentials go into static properties on ddfplus.Connection, shared by the whole
        // process; the four Properties entries are library settings addressed by name.
        ddfplus.Connection.Username = edtUsername.Text;
        ddfplus.Connection.Password = edtPassword.Text;

        ddfplus.Connection.Properties["traceinfo"] = true;
        ddfplus.Connection.Properties["traceerrors"] = true;
        ddfplus.Connection.Properties["tracewarnings"] = true;
        ddfplus.Connection.Properties["timestampcorrectionenabled"] = false;
    }

    /////////////////////////////////////
    //
    //  MyResetWindow
    //
    private void MyResetWindow()
    {
    }

    /////////////////////////////////////
    //
    //  Ping      "PGA!"
    //
    private void MyPing()
    {
    }

    /////////////////////////////////////
    //
    //  Disconnect
    //
    private void MyDisconnect()
    {
      // Setting Symbols to empty drops all subscriptions. The empty catches let the table and the
      // list still be cleared if _client is null or the call fails.
      try
      {
        _client.Symbols = "";
      }
      catch
      {
      }

      try
      {
        symbols.Reset();
      }
      catch
      {
      }

      lbEnsign.Items.Clear();

    }

    /////////////////////////////////////
    //
    //  AddSymbolList(sEnsignList)
    //
    private void AddSymbolList(string sEnsignList)
    {
      // Marks that a full list has arrived, which AddSymbol requires.
      bListReceived = true;

      string[] s = sEnsignList.Split(',');
      string ss;

      foreach (string s1 in s)
      {
        try
        {
          // Each entry is upper-cased and trimmed, so duplicate and exception checks compare one
          // form.
          ss = s1.ToUpper().Trim();

          if(ss.Length == 0)
          {
            continue;
          }

          if(!bIsES10)
          {
            ss.Remove(0, 2);
          }

          // Not Enough Characters
          if(!bIsES10)
          {
            // Outside E10 mode, entries of two characters or fewer are skipped; in E10 mode only
            // empty ones are.
            if (ss.Length <= 2)
            {
              continue;
            }
          }
          else
          {
            if(ss.Length == 0)
            {
              continue;
            }
          }

          // lbEnsign serves as the set of known symbols, so repeats within one list or across
          // lists are added once.
          if (lbEnsign.Items.IndexOf(ss) >= 0)
          {
            continue;
          }

          // Take a look at the exception symbols, and bail on excluded symbols
          if (IsAnExceptionSymbol(ss))
          {
            continue;
          }


          lbEnsign.Items.Add(ss);
          // Here the list box is filled before the table and regardless of Add's result; AddSymbol
          // lists a symbol only when Add accepts it.
          symbols.Add(ss, sName, bIsES10);
        }
        catch
        {
          // The error is logged and rethrown, so later entries and the subscription below are not
          // reached in this call.
          LogIt("Error setting up symbol: " + s1);
          throw;
        }
      }

      // Apply to _client.Symbols
      {
        // The subscription is replaced once for the whole list rather than once per symbol.
        SubscribeSymbols();
      }
    }

    /////////////////////////////////////
    //
    //  AddSymbol
    //
    private void AddSymbol(string sEnsign)
    {
      // Single symbols are ignored until an 'L' list has been received since the last connect.
      if (!bListReceived)
      {
        return;
      }

      // The exclusion test, the table and the list see the symbol upper-cased and trimmed, as in
      // AddSymbolList.
      string sx = sEnsign.ToUpper().Trim();
      if (IsAnExceptionSymbol(sx))
      {
        LogIt("Not adding Exception Symbol: " + sEnsign);
        return;
      }

      if (sx.Length == 0)
      {
        LogIt("Not adding NULL symbol.");
        return;
      }

      // A symbol already listed changes nothing. Otherwise the subscription is rebuilt even when
      // symbols.Add returns false, but the symbol is listed only when Add accepts it.
      if (lbEnsign.Items.IndexOf(sx) < 0)
      {
        if (symbols.Add(sx, sName, bIsES10))
        {
          lbEnsign.Items.Add(sx);
        }

        SubscribeSymbols();
      }
    }

    /////////////////////////////////////
    //
    //  RemoveSymbol
    //
    private void RemoveSymbol(string sLine)
    {
      // Only logs the request, and the symbol stays subscribed and listed.
      LogIt(sLine);
    }

    /////////////////////////////////////
    //
    //  LogIt
    //
    private void LogIt(string s)
    {
      try
      {
        // Logs only when Log It is checked, and drops empty strings. It writes to edtLog directly,
        // so callers must be on the UI thread; other threads use the log queue.
        if (cbLogIt.Checked && s.Length > 0)
        {
          edtLog.AppendText(string.Format("{0}: {1}\r\n", GetTimeString(), s));
          // Past 100000 lines the whole log is cleared rather than trimmed.
          if (edtLog.Lines.Length > 100000)
          {
            edtLog.Clear();
          }
        }
      }
      catch (Exception e)
      {
        // The error text is written directly, without the Log It check.
        edtLog.AppendText(string.Format("{0}: {1}\r\n", GetTimeString(), e.Message));
      }
    }

    /////////////////////////////////////
    //
    //  Form1_Load
    //
    private void Form1_Load(object sender, System.EventArgs e)
    {
      // One client serves the whole run. SubscribeSymbols replaces its Symbols, and MyDisconnect
      // and Form1_FormClosed clear them.
      _client = new ddfplus.Client();
      _client.NewTimestamp += new ddfplus.Client.NewTimestampEventHandler(_client_NewTimestamp);
      _client.NewQuote += new ddfplus.Client.NewQuoteEventHandler(_client_NewQuote);
      _client.NewBookQuote += new ddfplus.Client.NewBookQuoteEventHandler(_client_NewBookQuote);
      _client.NewMessage += new ddfplus.Client.NewMessageEventHandler(_client_NewMessage);
      _client.Error += new ddfplus.Client.ErrorEventHandler(_client_Error);

      // Trace output, such as from _client_NewMessage and from PacketizeQuote errors, goes to this
      // listener; AutoFlush writes each entry at once.
      TraceListener tc = new MyTraceListener(edtLog);
      Trace.Listeners.Add(tc);
      Trace.AutoFlush = true;

      // Status changes are a static event on Connection and are queued for ProcessLog.
      ddfplus.Connection.StatusChange += new ddfplus.Connection.StatusChangeEventHandler(_connection_StatusChange);
    }

    private void _client_NewBookQuote(object sender, ddfplus.Client.NewBookQuoteEventArgs e)
    {
    }

    /////////////////////////////////////
    //
    //  _client_NewTimestamp
    //
    private void _client_NewTimestamp(object sender, ddfplus.Client.NewTimestampEventArgs e)
    {
      string s;

      // "F" is the full date and time pattern of the current culture.
      s = e.Timestamp.ToString("F");
      // Setting the pulse box directly from here causes a cross-thread exception

      lock (pulse.SyncRoot)
      {
        pulse.Enqueue(s);
      }
    }

    /////////////////////////////////////
    //
    //  _client_NewMessage
    //
    private void _client_NewMessage(object sender, ddfplus.Client.NewMessageEventArgs e)
    {
      try
      {
        // Tracing errors are swallowed, so this handler never throws back into the client.
        Trace.TraceInformation("New Message: {0}", e.Message);
      }
      catch
      {
      }
    }

    /////////////////////////////////////
    //
    //  _client_Error
    //
    private void _client_Error(object sender, ddfplus.Client.ErrorEventArgs e)
    {

      try
      {
        // Goes through the log queue, as the error event may come from another thread.
        lock (log.SyncRoot)
        {
          log.Enqueue(GetTimeString() + ": " + e.Description);
          log.Enqueue(GetTimeString() + ": APIClient Error: " + e.Description);
        }
      }
      catch
      {
      }
    }

    /////////////////////////////////////
    //
    //  _connection_StatusChange
    //
    private void _connection_StatusChange(object sender, ddfplus.Net.StatusChangeEventArgs e)
    {
      lock (log.SyncRoot)
      {
        log.Enqueue(GetTimeString() + "  Status Change: " + e.NewStatus);
      }
    }

    /////////////////////////////////////
    //
    //  Form1_FormClosed
    //
    private void Form1_FormClosed(object sender, FormClosedEventArgs e)
    {
      // Clears the subscription and drops the reference when the form closes.
      if (_client != null)
      {
        _client.Symbols = "";
        _client = null;
      }
    }


    private void button1_Click(object sender, System.EventArgs e)
    {
    }

    /////////////////////////////////////
    //
    //  SubscribeSymbols
    //
    private void SubscribeSymbols()
    {
      // Replaces the whole subscription with the table's current list; this is the only place the
      // list comes from the table.
      _client.Symbols = symbols.GetSymbolList();
    }

    /////////////////////////////////////
    //
    //  GetVersionAndPath
    //
    private void GetVersionAndPath()
    {
      string sEXE;

      // The path is upper-cased, so the name tests below ignore case.
      sEXE = Application.ExecutablePath.ToUpper();
      edtPath.Text = sEXE;
      sName = Path.GetFileNameWithoutExtension(sEXE).ToUpper();

      // Under a debugger the name is forced to "TDS", and the path tests are skipped.
      if(System.Diagnostics.Debugger.IsAttached)
      {
        sName = "TDS";
        if(bIsES10)
        {
          this.Text = "EDS - TraderBytes";
        }
        else
        {
          this.Text = sName;
        }
        return;
      }

      // Both tests run, so a path containing both words ends with the second result, while a path
      // with neither keeps the file name as sName.
      if(sEDSType == "E10")
      {
        if(sEXE.Contains("BARCHART"))
        {
          this.Text = "EDS - Barchart";
          sName = "EDS";
        }

        if(sEXE.Contains("TRADERBYTES"))
        {
          this.Text = "EDS - TraderBytes";
          sName = "TDS";
        }
      }
      else
      {
        if (sEXE.Contains("BARCHART"))
        {
          this.Text = "EDS";
          sName = "EDS";
        }

        if (sEXE.Contains("TRADERBYTES"))
        {
          this.Text = "TDS";
          sName = "TDS";
        }
      }

      // The version box shows the executable's last write time.
      if (File.Exists(sEXE))
      {
        edtVersion.Text = File.GetLastWriteTime(sEXE).ToString("F");
      }
    }

    /////////////////////////////////////
    //
    //  SetTime
    //
    private void SetTime()
    {
      edtTime.Text = DateTime.Now.ToString("F");
    }

    /////////////////////////////////////
    //
    //  CheckSymbols
    //
    private void CheckSymbols()
    {
      // First, see if there are no new symbols, and exit...
      if (iSymbolsAdded == 0)
      {
        return;
      }

      // Then once the count matches, wait for two timer cycles to ensure they're done adding symbols
      if (iSymbolsAdded == iSymbolsCount)
      {
        // Example: if 4 symbols are added by tick 1, iSymbolsCount becomes 4. If tick 2 still sees
        // 4, one subscription is sent and both counters reset; if it sees 6, the wait starts
        // again.
        SubscribeSymbols();
        iSymbolsAdded = 0;
        iSymbolsCount = 0;
      }
      else
      {
        iSymbolsCount = iSymbolsAdded;
      }

    }

    /////////////////////////////////////
    //
    //  DoubleClicked!
    //
    private void lbEnsign_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // Nothing is shown unless a symbol is selected.
      if(lbEnsign.SelectedItem == null)
      {
        return;
      }

      try
      {
        string s = lbEnsign.SelectedItem.ToString();
        // Shows whatever text symbols.IsValid returns for the selected symbol.
        MessageBox.Show(symbols.IsValid(s));
      }
      catch
      {
        throw;
      }
    }

    private void button1_Click_2(object sender, System.EventArgs e)
    {

    }

    /////////////////////////////////////
    //
    //  IsValidUser
    //
    private bool IsValidUser()
    {
      bool b = true;
      string u = edtUsername.Text.ToUpper();

      if (u.Length >= 2 && u[0] == 'E' && u[1] == 'N')
      {
        b = true;
      }

      if (u.Length >= 2 && u[0] == 'T' && u[1] == 'B')
      {
        b = true;
      }

      if (b)
      {
        LogIt("Valid Ensign user");
      }
      else
      {
        LogIt("Invalid Ensign user");
      }
      return b;
    }

    /////////////////////////////////////
    //
    //  Form1_FormClosing
    //
    private void Form1_FormClosing(object sender, FormClosingEventArgs e)
    {

      // Exception symbols are saved on every close attempt, including ones the user then cancels.
      SaveExceptionSymbols();

      if (bConfirmExit)
      {

        DialogResult d =
          MessageBox.Show("Exit " + this.Text + "?", "Confirm",
          MessageBoxButtons.YesNo);

        if (d == System.Windows.Forms.DialogResult.No)
        {
          e.Cancel = true;
        }
      }
      // Reset so that an 'E' command skips the dialog for one close attempt only.
      bConfirmExit = true;

    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Close();
    }

    /////////////////////////////////////
    //
    //  PacketizeQuote
    //
    private void PacketizeQuote(ddfplus.Quote quote)
    {

      try
      {

        // When the raw source contains flag="S", sSettle takes the Close2 text.
        string sFind = "flag=\"S\"";
        string sFind2;
        int i, iPos;


        ddfplus.Session combined;
        ddfplus.Session prior;

        // A null quote ends in the catch below, which traces the error and drops the quote.
        combined = quote != null ? quote.Sessions["combined"] : null;
        prior = quote != null ? quote.Sessions["previous"] : null;

        SyviRel.Symbol sym = new SyviRel.Symbol(quote.Symbol);
        // The raw message bytes are decoded as ASCII only to search them for the settle flag and
        // the name attribute.
        string sSource = Encoding.ASCII.GetString(quote.Source);

        sym.sOpen1 = combined.Open1.ToString(us_format);
        sym.sOpen2 = combined.Open2.ToString(us_format);

        sym.sClose1 = combined.Close1.ToString(us_format);
        sym.sClose2 = combined.Close2.ToString(us_format);

        // Open interest comes from the previous session and is left unset when there is none.
        if (prior != null)
        {
          sym.sOpenInt = prior.OpenInterest.ToString(us_format);
        }

        sym.sHigh = combined.High.ToString(us_format);
        sym.sLow = combined.Low.ToString(us_format);
        sym.sLast = combined.Last.ToString(us_format);
        sym.sAsk = quote.Ask.ToString(us_format);
        sym.sBid = quote.Bid.ToString(us_format);
        sym.sChange = combined.Change.ToString(us_format);

        // Sets Chg to blank for $INX
        if (sym.sSymbol == "$INX")
        {
          sym.sChange = "";
        }

        sym.sBidSize = quote.BidSize.ToString(us_format);
        sym.sAskSize = quote.AskSize.ToString(us_format);

        sym.dLast = combined.Last;
        sym.dNet = combined.Change;
        sym.sVolume = combined.Volume.ToString(us_format);
        sym.sTickVol = combined.LastSize.ToString(us_format);
        sym.dtTickTime = quote.Timestamp;
        sym.sPermission = quote.Permission.ToString();
        sym.cRecord = quote.Record;
        sym.cSubRecord = quote.Subrecord;
        sym.cExchange = quote.Exchange;
        sym.cElement = quote.Element;
        sym.sSession = combined.TradeSession;




        // Change text starting with this prefix is blanked, as for $INX above.
        if (sym.sChange.IndexOf("-3.402823") == 0)
        {
          sym.sChange = "";
        }

        if (sSource.Length > 0)
        {
          try
          {
            if (sSource.IndexOf(sFind) >= 0)
            {
              sym.sSettle = sym.sClose2;
            }
          }
          catch
          {
          }

          try
          {
            sFind2 = "name=\"";

            i = sSource.IndexOf(sFind2);
            // The closing quote is searched from one character into the name. Example: in x
            // name="IBM" y, i is 2 and the name starts at 8. The search from 9 finds iPos 11, and
            // Substring(8, 3) gives "IBM".
            iPos = sSource.IndexOf("\"", sFind2.Length + i + 1);

            // Has Name
            if (i > 0 && iPos > i)
            {
              sym.sName = sSource.Substring(i + sFind2.Length, iPos - i - sFind2.Length);
              // Removes only the first "amp;" found after index 0, so "A&amp;B" becomes "A&B".
              i = sym.sName.IndexOf("amp;");
              if (i > 0)
              {
                sym.sName = sym.sName.Remove(i, 4);
              }
            }
          }
          catch
          {
          }
        }

        // Set flags as appropriate
        sym.SetStockFlag();
        sym.SetIndexFlag();

        // Experimenting with Volume size
        sym.uiVolume = combined.Volume;

        // Belch
        if(cbShowData.Checked || (cbTestIt.Checked && sym.sSymbol == edtSymbol.Text))
        {
          // Diagnostic line for every quote when Show Data is checked, or only for the test symbol
          // with Test It; it is queued because this may run on the client's event thread.
          lock (log.SyncRoot)
          {
            log.Enqueue(GetTimeString() + ": " +
              sym.sSymbol + ", " + sym.cRecord + ", " + sym.cSubRecord + ", " + sym.sLast + ", " + sym.sChange);
          }
        }

        lock (queue.SyncRoot)
        {
          // Hands the finished symbol to ProcessSymbols.
          queue.Enqueue(sym);
        }
      }
      catch(Exception e)
      {
        // Any failure, including a missing session, drops this quote with a trace entry, and no
        // update is sent for it.
        Trace.TraceError("Error in NewQuote: {0}", e.Message);
      }

    }

    private void button1_Click_1(object sender, System.EventArgs e)
    {

    }

    /////////////////////////////////////
    //
    //  LoadExceptionSymbols
    //
    private void LoadExceptionSymbols()
    {
      try
      {
        string s;
        // The file sits beside the executable; if it is missing, the box stays empty.
        string sPath = Path.GetDirectoryName(Application.ExecutablePath) + @"\";
        string sFile = sPath + "ExceptionSymbols.dat";

        if (File.Exists(sFile))
        {
          s = File.ReadAllText(sFile);
          edtExceptions.Text = s;
        }
      }
      catch
      {
        LogIt("Error loading exception symbols.");
        throw;
      }
    }

    /////////////////////////////////////
    //
    //  SaveExceptionSymbols
    //
    private void SaveExceptionSymbols()
    {
      try
      {
        string sPath = Path.GetDirectoryName(Application.ExecutablePath) + @"\";
        string sFile = sPath + "ExceptionSymbols.dat";

          // Overwrites the file with the box's text unchanged.
          File.WriteAllText(sFile, edtExceptions.Text);
      }
      catch(Exception e)
      {
        LogIt("Error saving exception symbols: " + e.ToString());
        throw;
      }
    }

    /////////////////////////////////////
    //
    //  IsAnExceptionSymbol
    //
    private bool IsAnExceptionSymbol(string sEnsign)
    {
      bool b = false;

      string sEx = sEnsign;

      // Outside E10 mode the first character is dropped for the lookup, and symbols of two
      // characters or fewer are always excluded. In E10 mode the symbol is looked up whole and
      // only an empty one is excluded.
      if(!bIsES10)
      {
        if (sEnsign.Length > 0)
        {
          sEx = sEnsign.Remove(0, 1);       // Strip the ! ! $
        }

        // too few characters
        if (sEnsign.Length <= 2)
        {
          b = true;
        }
      }
      else
      {
        if (sEnsign.Length == 0)
        {
          b = true;
        }
      }


      // The user specified this symbol to be ignored
      if (edtExceptions.Text.IndexOf(sEx) >= 0)
      {
        // A culture-sensitive substring search over the whole box; the box upper-cases typed text.
        // Example: "-ESM0" is looked up as "ESM0" and matches a line "ESM0" or any longer entry
        // containing it.
        b = true;
      }

      return b;
    }

    /////////////////////////////////////
    //
    //  btnSave_Click
    //
    private void btnSave_Click(object sender, EventArgs e)
    {
      SaveExceptionSymbols();
      LogIt("Exception symbols saved.");
    }

    private void edtLog_DoubleClick_1(object sender, EventArgs e)
    {
      edtLog.Clear();
    }

    private void edtExceptions_DoubleClick(object sender, EventArgs e)
    {
    }

    /////////////////////////////////////
    //
    //  btnEnum_Click
    //
    private void btnEnum_Click(object sender, EventArgs e)
    {
        // The combo box handle goes through lParam so the static callback can find the box to
        // fill. The box is cleared first, so each window is listed once.
        cmbHandles.Items.Clear();
        hEnum = cmbHandles.Handle;
        // EnumWindows returns only after the callback has seen every top-level window, so the
        // combo is complete when this handler ends; MyConnect relies on this through PerformClick.
        NativeMethods.EnumWindows(EnumWindowCallback, (int)hEnum);
    }

    /////////////////////////////////////
    //
    //  EnumWindowCallback
    //
    private static bool EnumWindowCallback(int hWnd, int lParam)
    {
        string ss;

        // These static fields are overwritten on every call, and the callback keeps no other
        // state.
        hWindow = (IntPtr)hWnd;
        hEnum = (IntPtr)lParam;

        // Control.FromHandle recovers the ComboBox from the handle passed as lParam.
        ComboBox cmb = (ComboBox)Control.FromHandle(hEnum);

        sbName = new StringBuilder(1024);
        sbClass = new StringBuilder(256);

        NativeMethods.GetClassName(hWnd, sbClass, sbClass.Capacity);
        NativeMethods.GetWindowText(hWnd, sbName, sbName.Capacity);
        int i = sbName.Length;

        if (i > 0)
        {
            ss = sbName.ToString();
            // Only exact title matches are listed, as "handle [title]", the format SendIt parses.
            if (ss.Equals("Ensign") || ss.Equals("Ensign 10"))
            {
                cmb.Items.Add(hWindow.ToString() + " [" + ss + "]");
            }
        }

        // Returning true tells EnumWindows to continue with the next window.
        return true;
    }

    /////////////////////////////////////
    //
    //  form1_DoubleClick
    //
    private void Form1_DoubleClick(object sender, EventArgs e)
    {
      if (bControl)
      {
        MessageBox.Show(edtPassword.Text);
      }
    }

    private void Form1_MouseDoubleClick(object sender, MouseEventArgs e)
    {
    }

    private bool bControl = false;

    /////////////////////////////////////
    //
    //  Form1_KeyDown
    //
    private void Form1_KeyDown(object sender, KeyEventArgs e)
    {
      // KeyPreview is set in InitializeComponent, so the form sees keys before the focused
      // control; bControl records a held Ctrl for Form1_DoubleClick.
      if (e.Control)
      {
        bControl = true;
      }
    }

    /////////////////////////////////////
    //
    //  Form1_KeyUp
    //
    private void Form1_KeyUp(object sender, KeyEventArgs e)
    {
      if (!e.Control)
      {
        bControl = false;
      }
    }

    /////////////////////////////////////
    //
    //  GetTimeString
    //
    //  Returns a string of the current time only
    //    we will use this for timestamps in the log
    private string GetTimeString()
    {
      // 24-hour time without a date.
      return DateTime.Now.ToString("HH:mm:ss");
    }

    /////////////////////////////////////
    //
    //  _client_NewQuote
    //
    private void _client_NewQuote(object sender, ddfplus.Client.NewQuoteEventArgs e)
    {

      lock (queueQuote.SyncRoot)
      {
      }

      // PacketizeQuote runs on the event's thread, where it only reads controls and enqueues its
      // results.
      PacketizeQuote(e.Quote);
    }

    /////////////////////////////////////
    //
    //  InitializeComponent
    //
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
      this.cbAutoExit = new System.Windows.Forms.CheckBox();
      this.cbSendIt = new System.Windows.Forms.CheckBox();
      this.cbLogIt = new System.Windows.Forms.CheckBox();
      this.label10 = new System.Windows.Forms.Label();
      this.lbEnsign = new System.Windows.Forms.ListBox();
      this.edtQueue = new System.Windows.Forms.TextBox();
      this.edtPath = new System.Windows.Forms.TextBox();
      this.edtVersion = new System.Windows.Forms.TextBox();
      this.label8 = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.edtTime = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.edtReconnect = new System.Windows.Forms.TextBox();
      this.lblReconnect = new System.Windows.Forms.Label();
      this.edtAccount = new System.Windows.Forms.TextBox();
      this.lblAccount = new System.Windows.Forms.Label();
      this.edtPassword = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.edtUsername = new System.Windows.Forms.TextBox();
      this.label11 = new System.Windows.Forms.Label();
      this.cbShowData = new System.Windows.Forms.CheckBox();
      this.edtSymbol = new System.Windows.Forms.TextBox();
      this.edtPrice = new System.Windows.Forms.TextBox();
      this.cbTestIt = new System.Windows.Forms.CheckBox();
      this.label9 = new System.Windows.Forms.Label();
      this.edtPulse = new System.Windows.Forms.TextBox();
      this.label12 = new System.Windows.Forms.Label();
      this.cbShowRefresh = new System.Windows.Forms.CheckBox();
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.button1 = new System.Windows.Forms.Button();
      this.edtLog = new System.Windows.Forms.TextBox();
      this.edtExceptions = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.btnSave = new System.Windows.Forms.Button();
      this.btnEnum = new System.Windows.Forms.Button();
      this.label4 = new System.Windows.Forms.Label();
      this.cmbHandles = new System.Windows.Forms.ComboBox();
      this.menuStrip1.SuspendLayout();
      this.SuspendLayout();

      this.cbAutoExit.AutoSize = true;
      this.cbAutoExit.Checked = true;
      this.cbAutoExit.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbAutoExit.Location = new System.Drawing.Point(494, 69);
      this.cbAutoExit.Name = "cbAutoExit";
      this.cbAutoExit.Size = new System.Drawing.Size(68, 17);
      this.cbAutoExit.TabIndex = 71;
      this.cbAutoExit.Text = "Auto Exit";
      this.cbAutoExit.UseVisualStyleBackColor = true;

      this.cbSendIt.AutoSize = true;
      this.cbSendIt.Checked = true;
      this.cbSendIt.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbSendIt.Location = new System.Drawing.Point(494, 55);
      this.cbSendIt.Name = "cbSendIt";
      this.cbSendIt.Size = new System.Drawing.Size(60, 17);
      this.cbSendIt.TabIndex = 70;
      this.cbSendIt.Text = "Send It";
      this.cbSendIt.UseVisualStyleBackColor = true;

      this.cbLogIt.AutoSize = true;
      this.cbLogIt.Checked = true;
      this.cbLogIt.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbLogIt.Location = new System.Drawing.Point(494, 39);
      this.cbLogIt.Name = "cbLogIt";
      this.cbLogIt.Size = new System.Drawing.Size(53, 17);
      this.cbLogIt.TabIndex = 69;
      this.cbLogIt.Text = "Log It";
      this.cbLogIt.UseVisualStyleBackColor = true;

      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(351, 39);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(81, 13);
      this.label10.TabIndex = 68;
      this.label10.Text = "Ensign Symbols";

      this.lbEnsign.FormattingEnabled = true;
      this.lbEnsign.Location = new System.Drawing.Point(354, 57);
      this.lbEnsign.Name = "lbEnsign";
      this.lbEnsign.Size = new System.Drawing.Size(129, 108);
      this.lbEnsign.Sorted = true;
      this.lbEnsign.TabIndex = 67;
      this.lbEnsign.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbEnsign_MouseDoubleClick);

      this.edtQueue.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.edtQueue.ForeColor = System.Drawing.Color.Blue;
      this.edtQueue.Location = new System.Drawing.Point(92, 218);
      this.edtQueue.Name = "edtQueue";
      this.edtQueue.ReadOnly = true;
      this.edtQueue.Size = new System.Drawing.Size(592, 20);
      this.edtQueue.TabIndex = 65;
      this.edtQueue.WordWrap = false;

      this.edtPath.Location = new System.Drawing.Point(92, 195);
      this.edtPath.Name = "edtPath";
      this.edtPath.ReadOnly = true;
      this.edtPath.Size = new System.Drawing.Size(592, 20);
      this.edtPath.TabIndex = 64;
      this.edtPath.WordWrap = false;

      this.edtVersion.Location = new System.Drawing.Point(92, 172);
      this.edtVersion.Name = "edtVersion";
      this.edtVersion.ReadOnly = true;
      this.edtVersion.Size = new System.Drawing.Size(256, 20);
      this.edtVersion.TabIndex = 63;
      this.edtVersion.WordWrap = false;

      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(12, 221);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(39, 13);
      this.label8.TabIndex = 62;
      this.label8.Text = "Queue";

      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(12, 198);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(29, 13);
      this.label7.TabIndex = 61;
      this.label7.Text = "Path";

      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(11, 175);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(42, 13);
      this.label6.TabIndex = 60;
      this.label6.Text = "Version";

      this.edtTime.Location = new System.Drawing.Point(92, 126);
      this.edtTime.Name = "edtTime";
      this.edtTime.ReadOnly = true;
      this.edtTime.Size = new System.Drawing.Size(256, 20);
      this.edtTime.TabIndex = 59;
      this.edtTime.WordWrap = false;

      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(11, 129);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(30, 13);
      this.label5.TabIndex = 58;
      this.label5.Text = "Time";

      this.edtReconnect.Location = new System.Drawing.Point(92, 103);
      this.edtReconnect.Name = "edtReconnect";
      this.edtReconnect.ReadOnly = true;
      this.edtReconnect.Size = new System.Drawing.Size(100, 20);
      this.edtReconnect.TabIndex = 57;
      this.edtReconnect.Visible = false;
      this.edtReconnect.WordWrap = false;

      this.lblReconnect.AutoSize = true;
      this.lblReconnect.Location = new System.Drawing.Point(11, 106);
      this.lblReconnect.Name = "lblReconnect";
      this.lblReconnect.Size = new System.Drawing.Size(60, 13);
      this.lblReconnect.TabIndex = 56;
      this.lblReconnect.Text = "Reconnect";
      this.lblReconnect.Visible = false;

      this.edtAccount.Location = new System.Drawing.Point(92, 80);
      this.edtAccount.Name = "edtAccount";
      this.edtAccount.ReadOnly = true;
      this.edtAccount.Size = new System.Drawing.Size(100, 20);
      this.edtAccount.TabIndex = 55;
      this.edtAccount.Visible = false;
      this.edtAccount.WordWrap = false;

      this.lblAccount.AutoSize = true;
      this.lblAccount.Location = new System.Drawing.Point(11, 83);
      this.lblAccount.Name = "lblAccount";
      this.lblAccount.Size = new System.Drawing.Size(47, 13);
      this.lblAccount.TabIndex = 54;
      this.lblAccount.Text = "Account";
      this.lblAccount.Visible = false;

      this.edtPassword.Location = new System.Drawing.Point(92, 57);
      this.edtPassword.Name = "edtPassword";
      this.edtPassword.PasswordChar = '*';
      this.edtPassword.ReadOnly = true;
      this.edtPassword.Size = new System.Drawing.Size(100, 20);
      this.edtPassword.TabIndex = 53;
      this.edtPassword.UseSystemPasswordChar = true;
      this.edtPassword.WordWrap = false;

      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(11, 60);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(53, 13);
      this.label2.TabIndex = 52;
      this.label2.Text = "Password";

      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(11, 37);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(55, 13);
      this.label1.TabIndex = 51;
      this.label1.Text = "Username";

      this.edtUsername.Location = new System.Drawing.Point(92, 34);
      this.edtUsername.Name = "edtUsername";
      this.edtUsername.ReadOnly = true;
      this.edtUsername.Size = new System.Drawing.Size(100, 20);
      this.edtUsername.TabIndex = 50;
      this.edtUsername.WordWrap = false;

      this.label11.AutoSize = true;
      this.label11.Location = new System.Drawing.Point(12, 244);
      this.label11.Name = "label11";
      this.label11.Size = new System.Drawing.Size(28, 13);
      this.label11.TabIndex = 74;
      this.label11.Text = "Test";

      this.cbShowData.AutoSize = true;
      this.cbShowData.Location = new System.Drawing.Point(494, 83);
      this.cbShowData.Name = "cbShowData";
      this.cbShowData.Size = new System.Drawing.Size(79, 17);
      this.cbShowData.TabIndex = 77;
      this.cbShowData.Text = "Show Data";
      this.cbShowData.UseVisualStyleBackColor = true;

      this.edtSymbol.Location = new System.Drawing.Point(92, 241);
      this.edtSymbol.Name = "edtSymbol";
      this.edtSymbol.Size = new System.Drawing.Size(68, 20);
      this.edtSymbol.TabIndex = 78;

      this.edtPrice.Location = new System.Drawing.Point(161, 241);
      this.edtPrice.Name = "edtPrice";
      this.edtPrice.Size = new System.Drawing.Size(76, 20);
      this.edtPrice.TabIndex = 79;

      this.cbTestIt.AutoSize = true;
      this.cbTestIt.Location = new System.Drawing.Point(494, 115);
      this.cbTestIt.Name = "cbTestIt";
      this.cbTestIt.Size = new System.Drawing.Size(56, 17);
      this.cbTestIt.TabIndex = 80;
      this.cbTestIt.Text = "Test It";
      this.cbTestIt.UseVisualStyleBackColor = true;

      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(12, 152);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(33, 13);
      this.label9.TabIndex = 81;
      this.label9.Text = "Pulse";

      this.edtPulse.Location = new System.Drawing.Point(92, 149);
      this.edtPulse.Name = "edtPulse";
      this.edtPulse.ReadOnly = true;
      this.edtPulse.Size = new System.Drawing.Size(256, 20);
      this.edtPulse.TabIndex = 82;

      this.label12.AutoSize = true;
      this.label12.Location = new System.Drawing.Point(243, 244);
      this.label12.Name = "label12";
      this.label12.Size = new System.Drawing.Size(78, 13);
      this.label12.TabIndex = 83;
      this.label12.Text = "(Example: IBM)";

      this.cbShowRefresh.AutoSize = true;
      this.cbShowRefresh.Location = new System.Drawing.Point(494, 99);
      this.cbShowRefresh.Name = "cbShowRefresh";
      this.cbShowRefresh.Size = new System.Drawing.Size(93, 17);
      this.cbShowRefresh.TabIndex = 84;
      this.cbShowRefresh.Text = "Show Refresh";
      this.cbShowRefresh.UseVisualStyleBackColor = true;

      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.fileToolStripMenuItem});
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new System.Drawing.Size(698, 24);
      this.menuStrip1.TabIndex = 85;
      this.menuStrip1.Text = "menuStrip1";

      this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.exitToolStripMenuItem});
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
      this.fileToolStripMenuItem.Text = "&File";

      this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
      this.exitToolStripMenuItem.Size = new System.Drawing.Size(92, 22);
      this.exitToolStripMenuItem.Text = "E&xit";
      this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);

      this.button1.Location = new System.Drawing.Point(237, 65);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(75, 23);
      this.button1.TabIndex = 86;
      this.button1.Text = "button1";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Visible = false;
      this.button1.Click += new System.EventHandler(this.button1_Click_1);

      this.edtLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)));
      this.edtLog.Location = new System.Drawing.Point(0, 267);
      this.edtLog.Multiline = true;
      this.edtLog.Name = "edtLog";
      this.edtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.edtLog.Size = new System.Drawing.Size(457, 231);
      this.edtLog.TabIndex = 67;
      this.edtLog.DoubleClick += new System.EventHandler(this.edtLog_DoubleClick_1);

      this.edtExceptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      this.edtExceptions.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
      this.edtExceptions.Location = new System.Drawing.Point(463, 267);
      this.edtExceptions.Multiline = true;
      this.edtExceptions.Name = "edtExceptions";
      this.edtExceptions.Size = new System.Drawing.Size(235, 231);
      this.edtExceptions.TabIndex = 87;
      this.edtExceptions.DoubleClick += new System.EventHandler(this.edtExceptions_DoubleClick);

      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(540, 249);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(144, 13);
      this.label3.TabIndex = 88;
      this.label3.Text = "Symbols to NOT subscribe to";

      this.btnSave.Location = new System.Drawing.Point(463, 244);
      this.btnSave.Name = "btnSave";
      this.btnSave.Size = new System.Drawing.Size(71, 23);
      this.btnSave.TabIndex = 89;
      this.btnSave.Text = "Save";
      this.btnSave.UseVisualStyleBackColor = true;
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

      this.btnEnum.Location = new System.Drawing.Point(494, 138);
      this.btnEnum.Name = "btnEnum";
      this.btnEnum.Size = new System.Drawing.Size(75, 23);
      this.btnEnum.TabIndex = 91;
      this.btnEnum.Text = "Enum";
      this.btnEnum.UseVisualStyleBackColor = true;
      this.btnEnum.Click += new System.EventHandler(this.btnEnum_Click);

      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(596, 236);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(88, 13);
      this.label4.TabIndex = 92;
      this.label4.Text = "(Example -ESM0)";

      this.cmbHandles.FormattingEnabled = true;
      this.cmbHandles.Location = new System.Drawing.Point(354, 171);
      this.cmbHandles.Name = "cmbHandles";
      this.cmbHandles.Size = new System.Drawing.Size(330, 21);
      this.cmbHandles.TabIndex = 93;

      this.AccessibleName = "";
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(698, 497);
      this.Controls.Add(this.cmbHandles);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.btnEnum);
      this.Controls.Add(this.btnSave);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.edtExceptions);
      this.Controls.Add(this.edtLog);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.cbShowRefresh);
      this.Controls.Add(this.label12);
      this.Controls.Add(this.edtPulse);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.cbTestIt);
      this.Controls.Add(this.edtPrice);
      this.Controls.Add(this.edtSymbol);
      this.Controls.Add(this.cbShowData);
      this.Controls.Add(this.label11);
      this.Controls.Add(this.cbAutoExit);
      this.Controls.Add(this.cbSendIt);
      this.Controls.Add(this.cbLogIt);
      this.Controls.Add(this.label10);
      this.Controls.Add(this.lbEnsign);
      this.Controls.Add(this.edtQueue);
      this.Controls.Add(this.edtPath);
      this.Controls.Add(this.edtVersion);
      this.Controls.Add(this.label8);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.edtTime);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.edtReconnect);
      this.Controls.Add(this.lblReconnect);
      this.Controls.Add(this.edtAccount);
      this.Controls.Add(this.lblAccount);
      this.Controls.Add(this.edtPassword);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.edtUsername);
      this.Controls.Add(this.menuStrip1);
      this.ForeColor = System.Drawing.SystemColors.ControlText;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
      this.HelpButton = true;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MainMenuStrip = this.menuStrip1;
      this.Name = "Form1";
      this.Text = "EDS - TraderBytes";
      this.Load += new System.EventHandler(this.Form1_Load);
      this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDoubleClick);
      this.DoubleClick += new System.EventHandler(this.Form1_DoubleClick);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
      this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
