using System;
using System.Windows.Forms;

/// <summary>
/// Handles all trace output from the application by writing it to a text box.
/// </summary>
class MyTraceListener : System.Diagnostics.TraceListener
{
    /// <summary>
    /// Write and WriteLine use this box from any thread. Off the UI thread, Invoke blocks the
    /// caller until the UI thread has appended the text, so a worker must not trace while the UI
    /// thread waits on that worker. Every call, including each partial Write, gets its own
    /// timestamp prefix, such as "14:05:09: ". A null box makes every write throw.
    /// </summary>
    private System.Windows.Forms.TextBox output;

    // Used to write to the output control from a non-UI thread. Note that this is
    // all necessary because TraceListeners are designed to be thread-safe, and
    // therefore might be called from a thread that isn't the UI thread.
    private delegate void AppendTextHandler(String text);
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="AOutput">
    /// Text box to which to write trace output.
    /// </param>
    public MyTraceListener(TextBox AOutput)
    {
        // Save the pointer to the output.
        output = AOutput;
    }

    /// <summary>
    /// Write trace text without new line.
    /// </summary>
    /// <param name="AMessage">
    /// Text of message to be written to the output control.
    /// </param>
    public override void Write(String AMessage)
    {
        // Create timestamp for message, and add that (and trailing space) to message.
        String myMessage = System.DateTime.Now.ToString("HH:mm:ss") + ": ";

        // Insert mesage using the appropriate calling context.
        if (output.InvokeRequired)
        {
            // Called in non-UI thread.
            output.Invoke(new AppendTextHandler(output.AppendText), myMessage + AMessage);
        } 
        else {
            // Called in UI thread.
            output.AppendText(myMessage + AMessage);
        }
    }

    /// <summary>
    /// Write trace text followed by new line.
    /// </summary>
    /// <param name="AMessage">
    /// Text of message to be written to the output control.
    /// </param>
    public override void WriteLine(String AMessage)
    {
        // Create timestamp for message, and add that (and trailing space) to message.
        String myMessage = System.DateTime.Now.ToString("HH:mm:ss") + ": ";

        // Insert mesage using the appropriate calling context.
        if (output.InvokeRequired)
        {
            // Called in non-UI thread.
            output.Invoke(new AppendTextHandler(output.AppendText), myMessage + AMessage + "\r\n");
        }
        else
        {
            // Called in UI thread.
            output.AppendText(myMessage + AMessage + "\r\n");
        }
    }
}
