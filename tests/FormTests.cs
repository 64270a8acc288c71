/*
 * Opens EDS through the Eds helper and checks the main window's controls and how it reacts to
 * commands: the boxes filled at start, the exception symbols loaded and saved through Eds.DatFile,
 * the L, S, D and E commands, and clearing the log. The effect of a command is awaited with
 * WaitFor before anything is asserted, because the state being read changes only after the command
 * is handled.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace EDS.Tests
{
    // The jobs of the main window: start, exception symbols, add and remove, disconnect, exit.
    public class FormTests
    {
        [Fact]
        public void StartShowsPathAndTicksTheTimeBox()
        {
            using (Eds eds = Eds.Open())
            {
                // The path box is expected to hold the executable path upper-cased.
                Assert.Equal(Application.ExecutablePath.ToUpper(), eds.Box("edtPath"));
                Assert.True(eds.WaitFor(() => eds.Box("edtTime").Length > 0));
                string first = eds.Box("edtTime");
                // The time box must change after its first value, so a box that stayed fixed would
                // fail.
                Assert.True(eds.WaitFor(() => eds.Box("edtTime") != first));
                Assert.StartsWith("Queue:   0", eds.Box("edtQueue"));
            }
        }

        [Fact]
        public void ExceptionSymbolsAreLoadedSavedAndNeverSubscribed()
        {
            // The text passed to Eds.Open is expected in edtExceptions, and btnSave below writes
            // that box back to Eds.DatFile.
            using (Eds eds = Eds.Open("-ESZ6\r\n"))
            {
                Assert.Equal("-ESZ6\r\n", eds.Box("edtExceptions"));

                // -ESZ6 is an exception symbol, so only -IBM is listed, and the feed subscription
                // drops its leading dash, giving IBM.
                eds.Command("L -ESZ6,-IBM");
                Assert.True(eds.WaitFor(() => eds.Items("lbEnsign").Count == 1));
                Assert.Equal("-IBM", eds.Items("lbEnsign")[0]);
                Assert.Equal("IBM", eds.Get<ddfplus.Client>("_client").Symbols);

                Ui.Run(() => eds.Get<TextBox>("edtExceptions").Text = "-ESZ6\r\n-NQZ6");
                Ui.Run(() => eds.Get<Button>("btnSave").PerformClick());
                // The box text is saved as it stands: CRLF between the symbols and no trailing
                // newline.
                Assert.Equal("-ESZ6\r\n-NQZ6", File.ReadAllText(Eds.DatFile));
            }
        }

        [Fact]
        public void AddOnlyAfterAListRefusingBlankAndExceptionSymbols()
        {
            using (Eds eds = Eds.Open("-ESZ6"))
            {
                // An S before any L is expected to be ignored, so after L -IBM the list holds -IBM
                // alone.
                eds.Command("S -NQZ6");
                eds.Command("L -IBM");
                Assert.True(eds.WaitFor(() => eds.Items("lbEnsign").Count == 1));

                // In one batch, the exception -ESZ6 and the blank symbol are refused with a log
                // line, lower-case l and s are not applied, and only S -NQZ6 adds, giving the list
                // -IBM,-NQZ6 and the subscription IBM,NQZ6.
                eds.Command("S -ESZ6\r\nS  \r\nl -CLZ6\r\nS -NQZ6\r\ns -GCZ6");
                // The last command of the batch shows up in the log, so waiting for -GCZ6 waits
                // until the whole batch has been handled.
                Assert.True(eds.WaitFor(() => eds.Box("edtLog").Contains("-GCZ6")));
                Assert.Equal(new[] { "-IBM", "-NQZ6" }, eds.Items("lbEnsign"));
                Assert.Equal("IBM,NQZ6", eds.Get<ddfplus.Client>("_client").Symbols);
                Assert.Contains("Not adding Exception Symbol: -ESZ6", eds.Box("edtLog"));
                Assert.Contains("Not adding Exception Symbol:  ", eds.Box("edtLog"));
            }
        }

        [Fact]
        public void DisconnectClearsTheSubscriptionTheTableAndTheList()
        {
            using (Eds eds = Eds.Open())
            {
                eds.Command("L -IBM,-NQZ6");
                Assert.True(eds.WaitFor(() => eds.Items("lbEnsign").Count == 2));
                eds.Command("D");
                Assert.True(eds.WaitFor(() => eds.Items("lbEnsign").Count == 0));
                Assert.Equal("", eds.Get<ddfplus.Client>("_client").Symbols);
                Assert.Equal("", eds.Get<SyviRel.Symbols>("symbols").GetSymbolList());
            }
        }

        [Fact]
        public void ExitClosesWithoutThePromptWhenAutoExitIsChecked()
        {
            using (Eds eds = Eds.Open())
            {
                // cbAutoExit is left as the window starts it here, and E must close the window
                // without a prompt.
                eds.Command("E ");
                Assert.True(eds.WaitFor(() => eds.IsDisposed));
            }
        }

        [Fact]
        public void ExitWithoutAutoExitStaysAndTheNextCloseSkipsThePrompt()
        {
            using (Eds eds = Eds.Open())
            {
                Ui.Run(() => eds.Get<CheckBox>("cbAutoExit").Checked = false);
                eds.Command("E ");
                // The logged E shows that the command was handled before the test checks that the
                // window is still open.
                Assert.True(eds.WaitFor(() => eds.Box("edtLog").Contains(": E")));
                Assert.False(eds.IsDisposed);
                // With bConfirmExit false, the menu's Exit below must close the window without a
                // prompt that would block the test.
                Assert.False(eds.Get<bool>("bConfirmExit"));

                Ui.Run(() => eds.Get<ToolStripMenuItem>("exitToolStripMenuItem").PerformClick());
                Assert.True(eds.WaitFor(() => eds.IsDisposed));
            }
        }

        [Fact]
        public void DoubleClickOnTheLogClearsIt()
        {
            using (Eds eds = Eds.Open())
            {
                eds.Command("s -IBM");
                Assert.True(eds.WaitFor(() => eds.Box("edtLog").Length > 0));
                // OnDoubleClick is protected on Control, so it is raised on edtLog through
                // reflection; the log must then be empty.
                Ui.Run(() => typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(eds.Get<TextBox>("edtLog"), new object[] { EventArgs.Empty }));
                Assert.Equal("", eds.Box("edtLog"));
            }
        }
    }
}
