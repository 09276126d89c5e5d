/*
 * Runs the directory plug-in against the dialog the way a host would. start builds a dialog for a
 * chosen set of test IDs and calls Start; showTab calls initUI and shows the dialog. deliver
 * publishes a result that the dialog hands to matching listeners on the calling thread, so asserts
 * right after a delivery see its effect. Results for test IDs the dialog was not given reach no
 * listener. xUnit builds a new class instance per test, so every test gets its own dialog and
 * plug-in, and Dispose disposes that dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

using CatChecker.Library;
using CatChecker.Library.StateViewer;
using CatChecker.PluginDirectory;
using CatChecker.TestLibrary;
using CatChecker.UserInterface.Main;

namespace CatChecker.PluginDirectory.Tests
{
    /// <summary>
    /// Drives the plugin as the host does: Start, initUI, the dialog shown, results through its listeners.
    /// </summary>
    public class PluginTests : IDisposable
    {
        private mainDialog m_dialog;
        private Plugin m_plugin = new Plugin();

        /// <summary>
        /// Registers the plug-in with the dialog but adds no tab; tests that need results before
        /// initUI stop here.
        /// </summary>
        private void start(params int[] configuredTestIds)
        {
            m_dialog = new mainDialog(configuredTestIds);
            Form frm = m_dialog;
            LoginItem id = new LoginItem();
            m_plugin.Start(m_dialog, ref frm, ref id);
        }

        /// <summary>
        /// The cast means a plug-in whose control is of another type fails here with
        /// InvalidCastException.
        /// </summary>
        private ADStatusControl showTab()
        {
            m_plugin.initUI();
            m_dialog.Show();
            return (ADStatusControl)m_plugin.control;
        }

        private ADStatusControl open(params int[] configuredTestIds)
        {
            start(configuredTestIds);
            return showTab();
        }

        private ADStatusControl openAll()
        {
            return open(19, 20, 21, 22, 34);
        }

        private void deliver(int testId, state state, string message, object resultData)
        {
            m_dialog.publishTestResult(testId, new TestResult(state, message, resultData));
        }

        /// <summary>
        /// Console.Error is restored in finally, so a throwing action cannot leave later tests
        /// writing into this log. The text returned is all that was written to the error stream
        /// during the action.
        /// </summary>
        private static string errorsWritten(Action action)
        {
            TextWriter standardError = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(standardError);
            }
            return log.ToString();
        }

        /// <summary>
        /// Alternating key and value arguments: details("a", 1, "b", 2) gives {a: 1, b: 2}, and
        /// details() gives an empty table. An odd count throws on pairs[i + 1].
        /// </summary>
        private static Hashtable details(params object[] pairs)
        {
            Hashtable table = new Hashtable();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                table[pairs[i]] = pairs[i + 1];
            }
            return table;
        }

        public void Dispose()
        {
            m_dialog.Dispose();
        }

        /// <summary>
        /// Only test 20 is configured, so the test 19 result reaches no listener: its text box
        /// stays empty and the overall state stays grau.
        /// </summary>
        [Fact]
        public void StartRegistersOnlyConfiguredTests()
        {
            ADStatusControl ctrl = open(20);

            deliver(19, state.rot, "OU=Clients", null);
            Assert.Equal("", ctrl.getTxtADPfad().Text);
            Assert.Equal(state.grau, m_plugin.state);

            deliver(20, state.gelb, null, null);
            Assert.Equal(state.gelb, ctrl.getStvADGroups().state);
        }

        /// <summary>
        /// A result delivered before initUI still sets the overall state, and any error output from
        /// handling it is captured rather than shown; initUI then puts the overall state back to
        /// grau.
        /// </summary>
        [Fact]
        public void InitUIOpensTheDirectoryTab()
        {
            start(19);
            errorsWritten(() => deliver(19, state.rot, "before the tab", null));
            Assert.Equal(state.rot, m_plugin.state);

            ADStatusControl ctrl = showTab();

            TabPage page = (TabPage)ctrl.Parent;
            Assert.Equal("Directory", page.Text);
            Assert.Equal("AD/ARS", page.ToolTipText);
            Assert.Same(m_dialog, ctrl.parentContainer);
            Assert.Equal(state.grau, m_plugin.state);
        }

        /// <summary>
        /// Two table rows give exactly two grid rows, because the grid adds no blank row. A later
        /// result with null data updates the state viewer but leaves the bound rows in place.
        /// </summary>
        [Fact]
        public void GroupResultFillsGridAndState()
        {
            ADStatusControl ctrl = openAll();
            CatCheckerDataSet.KeyStateDataTable table = new CatCheckerDataSet.KeyStateDataTable();
            table.Rows.Add("GG-Clients", "gruen");
            table.Rows.Add("GG-Admins", "rot");

            deliver(20, state.rot, null, table);
            Assert.Equal(2, ctrl.getDgvADGroups().Rows.Count);
            Assert.Equal("GG-Admins", ctrl.getDgvADGroups().Rows[1].Cells[0].Value);
            Assert.Equal(60, ctrl.getDgvADGroups().Columns[1].Width);
            Assert.Equal(state.rot, ctrl.getStvADGroups().state);

            deliver(20, state.gruen, null, null);
            Assert.Equal(state.gruen, ctrl.getStvADGroups().state);
            Assert.Equal(2, ctrl.getDgvADGroups().Rows.Count);
        }

        /// <summary>
        /// Test 19 maps to the AD path row, test 21 to the name definition row and test 22 to the
        /// password row. The earlier hostname result checks that these deliveries leave row 34
        /// untouched.
        /// </summary>
        [Theory]
        [InlineData(19)]
        [InlineData(21)]
        [InlineData(22)]
        public void MessageResultFillsItsRow(int testId)
        {
            ADStatusControl ctrl = openAll();
            deliver(34, state.gruen, "PC0815", details());

            deliver(testId, state.gelb, "message " + testId, null);

            TextBox text = testId == 19 ? ctrl.getTxtADPfad() : testId == 21 ? ctrl.getTxtADNameDefinition() : ctrl.getTxtPwLastSet();
            StateViewer viewer = testId == 19 ? ctrl.getStvADPfad() : testId == 21 ? ctrl.getStvADNameDefinition() : ctrl.getStvPwLastSet();
            Assert.Equal("message " + testId, text.Text);
            Assert.Equal(state.gelb, viewer.state);
            Assert.Equal("PC0815", ctrl.getTxtCheckedHostname().Text);
            Assert.Equal(state.gruen, ctrl.getStvHostnameKonsistenz().state);
        }

        /// <summary>
        /// Each detail value fills its row's text box, the matching _state key sets that row's
        /// viewer, and the _list key fills the list box.
        /// </summary>
        [Fact]
        public void HostnameResultShowsDetailsInOrder()
        {
            ADStatusControl ctrl = openAll();

            deliver(34, state.gruen, "PC0815", details(
                "standort", "Berlin", "standort_state", state.rot,
                "clienttyp", "Desktop", "clienttyp_state", state.gelb,
                "wcSearchHostID", "H-17", "wcSearchHostID_state", state.rot,
                "wcSearchHostID_list", new List<string> { "H-17", "H-18" }));

            Assert.Equal("PC0815", ctrl.getTxtCheckedHostname().Text);
            Assert.Equal(state.gruen, ctrl.getStvHostnameKonsistenz().state);
            Assert.Equal("Berlin", ctrl.getTxtStandortKonsistenz().Text);
            Assert.Equal(state.rot, ctrl.getStvStandortKonsistenz().state);
            Assert.Equal("Desktop", ctrl.getTxtClienttypKonsistenz().Text);
            Assert.Equal(state.gelb, ctrl.getStvClienttypKonsistenz().state);
            Assert.Equal("H-17", ctrl.getTxtHostIDKonsistenz().Text);
            Assert.Equal(state.rot, ctrl.getStvHostIDKonsistenz().state);
            Assert.Equal(new[] { "H-17", "H-18" }, ctrl.getLstHostIDKonsistenz().Items.Cast<string>());
            // gruen, then rot, then gelb and rot ignored from rot
            Assert.Equal(state.rot, m_plugin.state);
        }

        /// <summary>
        /// A detail is shown only when both the value and its _state key are present. A lone state
        /// is also not merged into the overall state, which stays gruen despite the rot.
        /// </summary>
        [Fact]
        public void HostnameDetailNeedsValueAndState()
        {
            ADStatusControl ctrl = openAll();

            deliver(34, state.gruen, "PC0815", details("standort", "Berlin", "clienttyp_state", state.rot));

            Assert.Equal("", ctrl.getTxtStandortKonsistenz().Text);
            Assert.Equal(state.grau, ctrl.getStvClienttypKonsistenz().state);
            Assert.Equal(state.gruen, m_plugin.state);
        }

        /// <summary>
        /// A non-gruen hostname result changes only the hostname row; the detail rows keep what the
        /// earlier gruen result wrote.
        /// </summary>
        [Fact]
        public void HostnameResultNotGruenShowsMessageOnly()
        {
            ADStatusControl ctrl = openAll();
            deliver(34, state.gruen, "PC0815", details("standort", "Berlin", "standort_state", state.gruen));

            deliver(34, state.gelb, "PC0815 not found", details("standort", "Hamburg", "standort_state", state.gelb));

            Assert.Equal("PC0815 not found", ctrl.getTxtCheckedHostname().Text);
            Assert.Equal(state.gelb, ctrl.getStvHostnameKonsistenz().state);
            Assert.Equal("Berlin", ctrl.getTxtStandortKonsistenz().Text);
            Assert.Equal(state.gruen, ctrl.getStvStandortKonsistenz().state);
        }

        /// <summary>
        /// All but the last argument are delivered in order to test 19, and the last is the
        /// expected overall state. For example, gelb, rot, gruen gives rot: once rot is reached,
        /// neither a later gruen nor a later gelb lowers it.
        /// </summary>
        [Theory]
        [InlineData(state.gelb, state.gelb)]
        [InlineData(state.gruen, state.rot, state.rot)]
        [InlineData(state.rot, state.gruen, state.rot)]
        [InlineData(state.rot, state.gelb, state.rot)]
        [InlineData(state.gelb, state.rot, state.gruen, state.rot)]
        public void OverallStateMergesIncomingStates(params state[] incomingThenExpected)
        {
            openAll();

            for (int i = 0; i < incomingThenExpected.Length - 1; i++)
            {
                deliver(19, incomingThenExpected[i], "", null);
            }

            Assert.Equal(incomingThenExpected[incomingThenExpected.Length - 1], m_plugin.state);
        }

        /// <summary>
        /// Reset empties the grid, text boxes and list box, puts viewers back to grau and returns
        /// the overall state to grau.
        /// </summary>
        [Fact]
        public void ResetUIClearsTheTab()
        {
            ADStatusControl ctrl = openAll();
            CatCheckerDataSet.KeyStateDataTable table = new CatCheckerDataSet.KeyStateDataTable();
            table.Rows.Add("GG-Clients", "gruen");
            deliver(20, state.gruen, null, table);
            deliver(19, state.rot, "OU=Clients", null);
            deliver(34, state.gruen, "PC0815", details("wcSearchHostID", "H-17", "wcSearchHostID_state", state.gruen,
                "wcSearchHostID_list", new List<string> { "H-17" }));

            m_plugin.resetUI();

            Assert.Equal(0, ctrl.getDgvADGroups().Rows.Count);
            Assert.Equal("", ctrl.getTxtADPfad().Text);
            Assert.Equal(state.grau, ctrl.getStvADPfad().state);
            Assert.Empty(ctrl.getLstHostIDKonsistenz().Items);
            Assert.Equal(state.grau, m_plugin.state);
        }

        /// <summary>
        /// The host-ID list is passed as a string array instead of a List&lt;string&gt;. The
        /// handler fails with InvalidCastException and logs it under the plug-in's name instead of
        /// throwing into deliver. The host-ID text written before the failure stays.
        /// </summary>
        [Fact]
        public void HandlerFailureIsLoggedAndHostGoesOn()
        {
            ADStatusControl ctrl = openAll();
            string log = errorsWritten(() => deliver(34, state.gruen, "PC0815", details("wcSearchHostID", "H-17",
                "wcSearchHostID_state", state.gruen, "wcSearchHostID_list", new[] { "H-17" })));

            Assert.Contains("Plugin", log);
            Assert.Contains("InvalidCastException", log);
            Assert.Equal("H-17", ctrl.getTxtHostIDKonsistenz().Text);
        }
    }
}
