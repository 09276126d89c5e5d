/*
 * Builds a fixed tab of captioned rows, stacked top to bottom in the order of the constructor's
 * calls. Each row pairs a read-only value control with an optional StateViewer. Every control is
 * handed out through a getter, so code outside the class can fill it. Each of the four Update
 * methods sets one thing on a control passed in, and each has the signature of the public delegate
 * type of matching name. The three IPluginControl properties only store what is set on them;
 * nothing in this class reads them.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using CatChecker.Library;
using CatChecker.PluginLibrary;
using CatChecker.Library.StateViewer;

namespace CatChecker.PluginDirectory
{
    /// <summary>
    /// The plugin's tab: one row per directory test, each with a caption, its value and its state.
    /// </summary>
    public class ADStatusControl : UserControl, IPluginControl
    {
        #region Attributes

        /// <summary>
        /// These three stay null until set through the IPluginControl properties below; the control
        /// itself never reads them.
        /// </summary>
        private ICallback m_myPlugin = null;
        private XMLConfParser m_conf = null;
        private Form m_parentContainer = null;

        /// <summary>
        /// Y position for the next row. addRow reads and advances it on each call, so it carries
        /// state across the constructor's calls and rows land in call order.
        /// </summary>
        private int m_top = 10;

        private DataGridView dgvADGroups = new DataGridView();
        private TextBox txtADPfad = new TextBox();
        private TextBox txtADNameDefinition = new TextBox();
        private TextBox txtPwLastSet = new TextBox();
        private TextBox txtCheckedHostname = new TextBox();
        private TextBox txtStandortKonsistenz = new TextBox();
        private TextBox txtClienttypKonsistenz = new TextBox();
        private TextBox txtHostIDKonsistenz = new TextBox();
        private ListBox lstHostIDKonsistenz = new ListBox();

        /// <summary>
        /// There is one viewer per row except the found host-IDs row, which gets none.
        /// </summary>
        private StateViewer stvADGroups = new StateViewer();
        private StateViewer stvADPfad = new StateViewer();
        private StateViewer stvADNameDefinition = new StateViewer();
        private StateViewer stvHostnameKonsistenz = new StateViewer();
        private StateViewer stvPwLastSet = new StateViewer();
        private StateViewer stvStandortKonsistenz = new StateViewer();
        private StateViewer stvClienttypKonsistenz = new StateViewer();
        private StateViewer stvHostIDKonsistenz = new StateViewer();

        /// <summary>
        /// Each delegate type has the signature of the Update method of matching name in the
        /// Methods region.
        /// </summary>
        public delegate void UpdateStateviewHandler(StateViewer stateViewer, state state);
        public delegate void UpdateDataGridViewHandler(DataGridView dataGridView, DataTable dataTable);
        public delegate void UpdateTextHandler(Control control, string text);
        public delegate void UpdateListBoxHandler(ListBox listBox, List<string> items);

        #endregion

        #region Constructors

        public ADStatusControl()
        {
            // With AllowUserToAddRows off, the grid shows no blank new-record row, so Rows.Count
            // equals the number of bound data rows.
            dgvADGroups.ReadOnly = true;
            dgvADGroups.AllowUserToAddRows = false;
            dgvADGroups.RowHeadersVisible = false;

            // Row order here is screen order. The grid row starts at top 10 and is 150 high, so
            // the next row starts at 168 (10 + 150 + 8) and the one after that at 196. The host-ID
            // list, the only row without a state viewer, comes last.
            addRow("AD-Gruppen", dgvADGroups, 150, stvADGroups);
            addRow("AD-Pfad", txtADPfad, 20, stvADPfad);
            addRow("Namensdefinition", txtADNameDefinition, 20, stvADNameDefinition);
            addRow("Passwort gesetzt", txtPwLastSet, 20, stvPwLastSet);
            addRow("Geprüfter Hostname", txtCheckedHostname, 20, stvHostnameKonsistenz);
            addRow("Standort", txtStandortKonsistenz, 20, stvStandortKonsistenz);
            addRow("Clienttyp", txtClienttypKonsistenz, 20, stvClienttypKonsistenz);
            addRow("Host-ID", txtHostIDKonsistenz, 20, stvHostIDKonsistenz);
            addRow("Gefundene Host-IDs", lstHostIDKonsistenz, 80, null);
        }

        #endregion

        #region Getters and Setters

        public ICallback myPlugin
        {
            get { return m_myPlugin; }
            set { m_myPlugin = value; }
        }

        public XMLConfParser conf
        {
            get { return m_conf; }
            set { m_conf = value; }
        }

        public Form parentContainer
        {
            get { return m_parentContainer; }
            set { m_parentContainer = value; }
        }

        /// <summary>
        /// The getters return the live controls, not copies, so whatever fills the tab writes
        /// straight into these.
        /// </summary>
        public DataGridView getDgvADGroups() { return dgvADGroups; }
        public TextBox getTxtADPfad() { return txtADPfad; }
        public TextBox getTxtADNameDefinition() { return txtADNameDefinition; }
        public TextBox getTxtPwLastSet() { return txtPwLastSet; }
        public TextBox getTxtCheckedHostname() { return txtCheckedHostname; }
        public TextBox getTxtStandortKonsistenz() { return txtStandortKonsistenz; }
        public TextBox getTxtClienttypKonsistenz() { return txtClienttypKonsistenz; }
        public TextBox getTxtHostIDKonsistenz() { return txtHostIDKonsistenz; }
        public ListBox getLstHostIDKonsistenz() { return lstHostIDKonsistenz; }

        public StateViewer getStvADGroups() { return stvADGroups; }
        public StateViewer getStvADPfad() { return stvADPfad; }
        public StateViewer getStvADNameDefinition() { return stvADNameDefinition; }
        public StateViewer getStvHostnameKonsistenz() { return stvHostnameKonsistenz; }
        public StateViewer getStvPwLastSet() { return stvPwLastSet; }
        public StateViewer getStvStandortKonsistenz() { return stvStandortKonsistenz; }
        public StateViewer getStvClienttypKonsistenz() { return stvClienttypKonsistenz; }
        public StateViewer getStvHostIDKonsistenz() { return stvHostIDKonsistenz; }

        #endregion

        #region Methods

        /// <summary>
        /// Lays out one row below the previous one: caption, value control and, if given, its state.
        /// </summary>
        private void addRow(string caption, Control value, int height, StateViewer stateViewer)
        {
            // The caption sits 3 pixels below the row top, 150 wide at x 10, which leaves x 170
            // onward free for the value.
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(10, m_top + 3, 150, 20);
            Controls.Add(label);

            // Only text boxes are made read-only here; the grid is made read-only in the
            // constructor, and ListBox has no ReadOnly property.
            if (value is TextBox)
            {
                ((TextBox)value).ReadOnly = true;
            }
            // The value is 450 wide from x 170 and ends at 620, so the state viewer at x 630 sits
            // 10 pixels to its right.
            value.SetBounds(170, m_top, 450, height);
            Controls.Add(value);

            // With a null viewer the row has no state column; the caption and value are still laid
            // out.
            if (stateViewer != null)
            {
                stateViewer.Location = new Point(630, m_top);
                Controls.Add(stateViewer);
            }
            // The 8-pixel gap is added after the row's own height, so a taller control pushes
            // every later row down by that amount.
            m_top += height + 8;
        }

        public void UpdateStateviewer(StateViewer stateViewer, state state)
        {
            stateViewer.state = state;
        }

        public void UpdateDataGridView(DataGridView dataGridView, DataTable dataTable)
        {
            // Binding replaces whatever the grid showed before.
            dataGridView.DataSource = dataTable;
        }

        public void UpdateControl(Control control, string text)
        {
            // Takes any Control, since Text is defined on Control itself.
            control.Text = text;
        }

        public void UpdateListBox(ListBox listBox, List<string> items)
        {
            // Clearing first makes this a replacement rather than an append. An empty list leaves
            // the box empty, and a null list throws on ToArray after the box has already been
            // cleared.
            listBox.Items.Clear();
            listBox.Items.AddRange(items.ToArray());
        }

        #endregion
    }
}
