// Stand-in for the host program's main dialog: a window with one tab a plug-in, the tests that
// are configured, and the listeners that plug-ins register for their results.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CatChecker.PluginLibrary;
using CatChecker.TestLibrary;

namespace CatChecker.UserInterface.Main
{
    public class mainDialog : Form, ICallback
    {
        private TabControl m_tabs = new TabControl();
        private List<TestTierConfigurationEntry> m_tests = new List<TestTierConfigurationEntry>();
        private List<TestResultListener> m_listeners = new List<TestResultListener>();

        public mainDialog(params int[] configuredTestIds)
        {
            Text = "CatChecker";
            ClientSize = new Size(720, 560);
            m_tabs.Dock = DockStyle.Fill;
            Controls.Add(m_tabs);
            foreach (int testId in configuredTestIds)
            {
                m_tests.Add(new TestTierConfigurationEntry(testId));
            }
        }

        public void addTabPage(ref UserControl control, string name, string description)
        {
            TabPage page = new TabPage(name);
            page.ToolTipText = description;
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            m_tabs.TabPages.Add(page);
        }

        public TestTierConfigurationEntry getTestConfigurationByIdForPlugin(int testId)
        {
            return m_tests.Find(test => test.testId == testId);
        }

        public void registerTestResultListenerFromPlugin(TestResultListener listener)
        {
            m_listeners.Add(listener);
        }

        /// <summary>
        /// Hands the result of a test to each listener registered for that test.
        /// </summary>
        public void publishTestResult(int testId, TestResult testResult)
        {
            foreach (TestResultListener listener in m_listeners)
            {
                if (listener.testConfiguration.testId == testId)
                {
                    listener.raiseTestResultAvailable(testResult);
                }
            }
        }
    }
}
