using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using CatChecker.Library;
using CatChecker.Library.StateViewer;
using CatChecker.PluginLibrary;
using CatChecker.TestLibrary;
using CatChecker.UserInterface.Main;

namespace CatChecker.PluginDirectory.Example
{
    /// <summary>
    /// Plays the host's part: loads the plugin into the main dialog and hands it the test results
    /// read from the file named on the command line, one a line: id|state|message|key=value;key=value
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            mainDialog dialog = new mainDialog(19, 20, 21, 22, 34);
            IPlugin plugin = new Plugin();
            Form frm = dialog;
            LoginItem id = new LoginItem();
            plugin.Start(dialog, ref frm, ref id);
            plugin.initUI();

            // The host's tests deliver their results on a thread of their own.
            dialog.Shown += delegate
            {
                new Thread(() =>
                {
                    foreach (string line in File.ReadAllLines(args[0]))
                    {
                        string[] fields = line.Split('|');
                        int testId = int.Parse(fields[0]);
                        object resultData = fields.Length > 3 ? readResultData(testId, fields[3]) : null;
                        dialog.publishTestResult(testId, new TestResult(parseState(fields[1]), fields[2], resultData));
                    }
                    Console.WriteLine(plugin.name + ": " + plugin.state);
                }).Start();
            };
            Application.Run(dialog);
        }

        private static state parseState(string text)
        {
            return (state)Enum.Parse(typeof(state), text);
        }

        /// <summary>
        /// Test 20 gets its pairs as rows of a key/state table; the others get a Hashtable in which
        /// a key ending in _state holds a state and one ending in _list a list of strings.
        /// </summary>
        private static object readResultData(int testId, string pairs)
        {
            CatCheckerDataSet.KeyStateDataTable table = new CatCheckerDataSet.KeyStateDataTable();
            Hashtable details = new Hashtable();
            foreach (string pair in pairs.Split(';'))
            {
                string[] keyValue = pair.Split(new[] { '=' }, 2);
                string key = keyValue[0];
                string value = keyValue[1];
                if (testId == 20)
                    table.Rows.Add(key, value);
                else if (key.EndsWith("_state"))
                    details[key] = parseState(value);
                else if (key.EndsWith("_list"))
                    details[key] = new List<string>(value.Split(','));
                else
                    details[key] = value;
            }
            return testId == 20 ? (object)table : details;
        }
    }
}
