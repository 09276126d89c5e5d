// Stand-in for the host program's shared library: the types the plug-in uses, no more.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace CatChecker.Library.StateViewer
{
    public enum state { grau, gruen, gelb, rot }

    /// <summary>
    /// Shows a test state as its colour.
    /// </summary>
    public class StateViewer : Control
    {
        private static readonly Color[] colours = { Color.Gray, Color.Green, Color.Yellow, Color.Red };

        private state m_state;

        public StateViewer()
        {
            Size = new Size(20, 20);
            this.state = state.grau;
        }

        public state state
        {
            get { return m_state; }
            set
            {
                m_state = value;
                BackColor = colours[(int)value];
            }
        }
    }
}

namespace CatChecker.Library.Log
{
    public interface ILogger
    {
        void error(string message);
    }

    public class LoggerFactory
    {
        public static ILogger getInstance(Type type)
        {
            return new ErrorStreamLogger(type.Name);
        }

        private class ErrorStreamLogger : ILogger
        {
            private string m_name;

            public ErrorStreamLogger(string name)
            {
                m_name = name;
            }

            public void error(string message)
            {
                Console.Error.WriteLine("ERROR " + m_name + ": " + message);
            }
        }
    }
}

namespace CatChecker.Library
{
    public class LoginItem
    {
    }

    /// <summary>
    /// The host's configuration of a plug-in; the stand-in reads no file.
    /// </summary>
    public class XMLConfParser
    {
        public XMLConfParser(string name, bool create)
        {
        }
    }

    public class CatCheckerDataSet
    {
        public class KeyStateDataTable : DataTable
        {
            public KeyStateDataTable() : base("KeyState")
            {
                Columns.Add("key");
                Columns.Add("state");
            }
        }
    }
}
