// Stand-in for the host program's plug-in interface: what the host calls on a plug-in and what
// a plug-in may call back.
using System.Windows.Forms;
using CatChecker.Library;
using CatChecker.Library.StateViewer;

namespace CatChecker.PluginLibrary
{
    public interface ICallback
    {
    }

    public delegate void StateChangedEventHandler(object sender, state newState);

    public interface IPluginControl
    {
        ICallback myPlugin { get; set; }
        XMLConfParser conf { get; set; }
        Form parentContainer { get; set; }
    }

    public interface IPlugin
    {
        string name { get; }
        string description { get; }
        state state { get; }
        void Start(ICallback callback, ref Form frm, ref LoginItem id);
        void initUI();
        void resetUI();
    }

    public abstract class AbstractPlugin
    {
        /// <summary>
        /// Clears a plug-in's tab: text boxes emptied, list boxes and grids cleared, state viewers
        /// back to grau.
        /// </summary>
        public void resetUI(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is TextBox)
                    child.Text = "";
                else if (child is ListBox)
                    ((ListBox)child).Items.Clear();
                else if (child is DataGridView)
                    ((DataGridView)child).DataSource = null;
                else if (child is StateViewer)
                    ((StateViewer)child).state = state.grau;
                resetUI(child);
            }
        }
    }
}
