/*
 * Shows the results of five directory tests on a tab page of the main dialog and folds them into
 * one plugin state. Start stores the callback, form and login item, then creates a
 * TestResultListener for each test configuration the dialog knows. initUI builds the
 * ADStatusControl and adds it as a tab. When the dialog delivers a result, the matching handler
 * merges its state into m_state and pushes text, state views, grid or list contents onto the
 * control through Control.Invoke. The form must be a mainDialog, and initUI must run before
 * results arrive, since every handler casts the control property to ADStatusControl.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

using CatChecker.Library;
using CatChecker.TestLibrary;
using CatChecker.PluginLibrary;
using CatChecker.Library.Log;
using CatChecker.UserInterface.Main;
using CatChecker.Library.StateViewer;

namespace CatChecker.PluginDirectory
{
    public class Plugin : AbstractPlugin, IPlugin
    {
        #region Attributes

        /// <summary>
        /// Class-level logger; every handler writes caught exceptions here with their full ToString
        /// text.
        /// </summary>
        private ILogger logger = LoggerFactory.getInstance(typeof(Plugin));

        /// <summary>
        /// Main application form passed to Start; it is cast to mainDialog wherever tabs, test
        /// configurations or listener registration are needed.
        /// </summary>
        private Form m_frm = null;
        private LoginItem m_loginItem = null;
        private ICallback m_callback = null;
        private IPluginControl m_control = null;

        /// <summary>
        /// Aggregated state of all tests; it starts at grau and changes only through
        /// updatePluginState, initUI and resetPluginState.
        /// </summary>
        private state m_state = state.grau;

        /// <summary>
        /// Listeners are kept in fields so they stay reachable from the plugin after registration;
        /// each one is bound to one handler below.
        /// </summary>
        private TestResultListener adPfadTestListener = null;
        private TestResultListener adGroupTestListener = null;
        private TestResultListener adNameDefinitionTestListener = null;
        private TestResultListener adUserStateTestListener = null;

        private TestResultListener adHostnameKonsistenzTestListener = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Empty constructor: setup happens in Start and initUI, which the host calls afterwards.
        /// </summary>
        public Plugin()
        {
            
        }

        #endregion

        #region Getters and Setters

        public String description
        {
            get
            {
                return "AD/ARS";
            }
        }

        /// <summary>
        /// Also serves as the tab title and, lowercased, as the section name given to XMLConfParser
        /// in initUI.
        /// </summary>
        public String name
        {
            get
            {
                return "Directory";
            }
        }

        /// <summary>
        /// Read-only to callers; the plugin changes it itself as results come in or on reset.
        /// </summary>
        public state state
        {
            get { return this.m_state; }
        }

        public event StateChangedEventHandler StateChanged;

        /// <summary>
        /// Merges a new test state into the plugin state. From grau or gruen, any incoming state
        /// replaces the current one. From gelb, only rot is taken over. From rot, nothing changes.
        /// </summary>
        private void updatePluginState(state state)
        {
            // status = grau
            if (m_state == state.grau)
            {
                m_state = state;
            }
            // status = gruen
            else if (m_state == state.gruen)
            {
                m_state = state;
            }
            // status = gelb
            else if (m_state == state.gelb && (state == state.rot))
            {
                // Worked trace: grau, then gelb arrives (gelb), then gruen arrives (ignored, still
                // gelb), then rot arrives (rot); after that every further state is ignored until a
                // reset.
                m_state = state.rot;
            }
        }

        /// <summary>
        /// Holds the ADStatusControl created in initUI; it is null until then.
        /// </summary>
        public IPluginControl control
        {
            get { return m_control; }
            set { m_control = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// mandatory function which is called first after the plugin dll has been instantiated.
        /// </summary>
        /// <param name="callback">callback object to communicate with the main application</param>
        public void Start(ICallback callback, ref System.Windows.Forms.Form frm, ref LoginItem id)
        {
            m_callback = callback;
            m_frm = frm;
            m_loginItem = id;
            // Listeners are created here rather than in initUI, so they depend only on the form
            // and not on the UI control.
            registerTestStateListener();
        }

        /// <summary>
        /// initialize the plugin GUI (UI)
        /// </summary>
        public void initUI()
        {
            // The control is created as ADStatusControl because every result handler casts it back
            // to that type.
            control = new ADStatusControl();
            control.myPlugin = m_callback;
            control.conf = new XMLConfParser(name.ToLower(), false);
            // The form passed to Start must be a mainDialog, otherwise this cast throws
            // InvalidCastException.
            control.parentContainer = (mainDialog)m_frm;

            // addTabPage takes its control by ref, and a property cannot be passed by ref, so the
            // control is first copied into a local.
            UserControl us = (UserControl)control;
            ((mainDialog)m_frm).addTabPage(ref us, this.name, this.description);
            

            // Building the UI resets the aggregated state, so a new tab starts at grau.
            m_state = state.grau;
        }

        public void resetUI()
        {
            // Resets the control through the base class first, then puts the state back to grau so
            // the next results are merged from scratch.
            base.resetUI((Control)this.control);
            resetPluginState();
        }

        public void resetPluginState()
        {
            m_state = state.grau;
        }

        /// <summary>
        /// All five blocks follow the same pattern: create the listener, attach its handler, fetch
        /// the test configuration by numeric id, and register the listener with the dialog only
        /// when that configuration exists. A test with no configuration gets a listener object that
        /// the dialog never learns about.
        /// </summary>
        public void registerTestStateListener()
        {
            adGroupTestListener = new CatChecker.TestLibrary.TestResultListener();
            adGroupTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setADGroupsTestdata);
            adGroupTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(20);
            if (adGroupTestListener.testConfiguration != null)
            {
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(adGroupTestListener);
            }

            adPfadTestListener = new CatChecker.TestLibrary.TestResultListener();
            adPfadTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setADPfadTestdata);
            adPfadTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(19);
            if (adPfadTestListener.testConfiguration != null)
            {
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(adPfadTestListener);
            }

            adNameDefinitionTestListener = new CatChecker.TestLibrary.TestResultListener();
            adNameDefinitionTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setADNameDefinitionTestdata);
            adNameDefinitionTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(21);
            if (adNameDefinitionTestListener.testConfiguration != null)
            {
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(adNameDefinitionTestListener);
            }

            adUserStateTestListener = new CatChecker.TestLibrary.TestResultListener();
            adUserStateTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setUserStateTestdata);
            adUserStateTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(22);
            if (adUserStateTestListener.testConfiguration != null)
            {
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(adUserStateTestListener);
            }

            adHostnameKonsistenzTestListener = new CatChecker.TestLibrary.TestResultListener();
            adHostnameKonsistenzTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setHostnameKonsistenzTestdata);
            adHostnameKonsistenzTestListener.testConfiguration = ((mainDialog)m_frm).getTestConfigurationByIdForPlugin(34);
            if (adHostnameKonsistenzTestListener.testConfiguration != null)
            {
                ((mainDialog)m_frm).registerTestResultListenerFromPlugin(adHostnameKonsistenzTestListener);
            }
        }

        /// <summary>
        /// Runs on the caller's thread; every UI change goes through m_ctrl.Invoke, which blocks
        /// until the control's own thread has applied it.
        /// </summary>
        public void setADGroupsTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            // caste control to ui
            ADStatusControl m_ctrl = (ADStatusControl)control;

            // try to update the gui
            try
            {

                updatePluginState(testResult.state);

                CatCheckerDataSet.KeyStateDataTable dataTable = (CatCheckerDataSet.KeyStateDataTable)testResult.resultData;
                // The state viewer is updated even when the result data is null, because a cast of
                // null yields null without throwing.
                m_ctrl.Invoke(new ADStatusControl.UpdateStateviewHandler(m_ctrl.UpdateStateviewer), new object[] { m_ctrl.getStvADGroups(), testResult.state });
                
                if (dataTable != null)
                {
                    m_ctrl.Invoke(new ADStatusControl.UpdateDataGridViewHandler(m_ctrl.UpdateDataGridView), new object[] { m_ctrl.getDgvADGroups(), dataTable });
                    // Runs after the grid has been filled, so the column count reflects the new
                    // table; only a two-column grid gets its second column set to a width of 60.
                    m_ctrl.Invoke((MethodInvoker)delegate
                    {
                        if (m_ctrl.getDgvADGroups().Columns.Count == 2)
                        {
                            m_ctrl.getDgvADGroups().Columns[1].Width = 60;
                        }
                    });
                }
            }
            catch (InvalidOperationException)
            {
                // Invokation impossible, da Anwendung im Hintergrund bearbeitet wird.
            }
            catch (Exception eXep)
            {
                // Any other exception, for example a result data object of another type or a
                // control that does not exist yet, is logged and not rethrown, so the caller
                // continues.
                logger.error(eXep.ToString());
            }
        }

        public void setADPfadTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            // In this handler only the message and the state are shown; the hashtable itself is
            // not read.
            Hashtable adPfadDetails = (Hashtable)testResult.resultData;

            // caste control to ui
            ADStatusControl m_ctrl = (ADStatusControl)control;

            // try to update the gui
            try
            {

                updatePluginState(testResult.state);

                // The result message goes into the path text box, then the overall state goes into
                // its state viewer, each as a separate synchronous Invoke.
                m_ctrl.Invoke(new ADStatusControl.UpdateTextHandler(m_ctrl.UpdateControl), new object[] { m_ctrl.getTxtADPfad(), testResult.message });
                m_ctrl.Invoke(new ADStatusControl.UpdateStateviewHandler(m_ctrl.UpdateStateviewer), new object[] { m_ctrl.getStvADPfad(), testResult.state });
            }
            catch (InvalidOperationException)
            {
                // Invokation impossible, da Anwendung im Hintergrund bearbeitet wird.
            }
            catch (Exception eXep)
            {
                logger.error(eXep.ToString());
            }
        }

        public void setADNameDefinitionTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            Hashtable adNameDefinitionDetails = (Hashtable)testResult.resultData;

            // caste control to ui
            ADStatusControl m_ctrl = (ADStatusControl)control;

            // try to update the gui
            try
            {

                updatePluginState(testResult.state);

                // Same pattern as the path handler, with the name definition text box and state
                // viewer as targets.
                m_ctrl.Invoke(new ADStatusControl.UpdateTextHandler(m_ctrl.UpdateControl), new object[] { m_ctrl.getTxtADNameDefinition(), testResult.message });
                m_ctrl.Invoke(new ADStatusControl.UpdateStateviewHandler(m_ctrl.UpdateStateviewer), new object[] { m_ctrl.getStvADNameDefinition(), testResult.state });
            }
            catch (InvalidOperationException)
            {
                // Invokation impossible, da Anwendung im Hintergrund bearbeitet wird.
            }
            catch (Exception eXep)
            {
                logger.error(eXep.ToString());
            }
        }

        public void setUserStateTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            Hashtable userStateDetails = (Hashtable)testResult.resultData;

            // caste control to ui
            ADStatusControl m_ctrl = (ADStatusControl)control;

            // try to update the gui
            try
            {

                updatePluginState(testResult.state);

                // The result message and state are shown in the password-last-set fields of the
                // control.
                m_ctrl.Invoke(new ADStatusControl.UpdateTextHandler(m_ctrl.UpdateControl), new object[] { m_ctrl.getTxtPwLastSet(), testResult.message });
                m_ctrl.Invoke(new ADStatusControl.UpdateStateviewHandler(m_ctrl.UpdateStateviewer), new object[] { m_ctrl.getStvPwLastSet(), testResult.state });
            }
            catch (InvalidOperationException)
            {
                // Invokation impossible, da Anwendung im Hintergrund bearbeitet wird.
            }
            catch (Exception eXep)
            {
                logger.error(eXep.ToString());
            }
        }

        /// <summary>
        /// Only a gruen result opens up the detail fields; any other state shows just the message
        /// and the overall state.
        /// </summary>
        public void setHostnameKonsistenzTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            Hashtable hostnameKonsistenzDetails = (Hashtable)testResult.resultData;

            // caste control to ui
            ADStatusControl m_ctrl = (ADStatusControl)control;

            // try to update the gui
            try
            {

                // The overall state is merged before the sub-states, so they can only move the
                // plugin state further along the merge order. For example, from grau, a gruen
                // result gives gruen, standort_state gelb gives gelb, clienttyp_state gruen keeps
                // gelb, and wcSearchHostID_state rot gives rot.
                updatePluginState(testResult.state);

                // check if status returned is ok.
                if (testResult.state == state.gruen)
                {
                    m_ctrl.Invoke(new ADStatusControl.UpdateTextHandler(m_ctrl.UpdateControl), new object[] { m_ctrl.getTxtCheckedHostname(), testResult.message });
                    
                    m_ctrl.Invoke(new ADStatusControl.UpdateStateviewHandler(m_ctrl.UpdateStateviewer), new object[] { m_ctrl.getStvHostnameKonsistenz(), testResult.state });

                    // Each detail is shown only when both its value key and its matching _state
                    // key are present. The _state entry must hold a state value, or the cast below
                    // throws and the general catch logs it.
                    if (hostnameKonsistenzDetails.ContainsKey("standort") && hostnameKonsistenzDetails.ContainsKey("standort_state"))
                    {
                        m_ctrl.Invoke(new ADStatusControl.UpdateTextHandler(m_ctrl.UpdateControl), new object[] { m_ctrl.getTxtStandortKonsistenz(), hostnameKonsistenzDetails["standort"] });
                        m_ctrl.Invoke(new ADStatusControl.UpdateStateviewHandler(m_ctrl.UpdateStateviewer), new object[] { m_ctrl.getStvStandortKonsistenz(), hostnameKonsistenzDetails["standort_state"] });
                        // update plugin state with state determined in KonsistenzTest
                        updatePluginState((state)hostnameKonsistenzDetails["standort_state"]);
                    }

                    if (hostnameKonsistenzDetails.ContainsKey("clienttyp") && hostnameKonsistenzDetails.ContainsKey("clienttyp_state"))
                    {
                        m_ctrl.Invoke(new ADStatusControl.UpdateTextHandler(m_ctrl.UpdateControl), new object[] { m_ctrl.getTxtClienttypKonsistenz(), hostnameKonsistenzDetails["clienttyp"] });
                        m_ctrl.Invoke(new ADStatusControl.UpdateStateviewHandler(m_ctrl.UpdateStateviewer), new object[] { m_ctrl.getStvClienttypKonsistenz(), hostnameKonsistenzDetails["clienttyp_state"] });
                        // update plugin state with state determined in KonsistenzTest
                        updatePluginState((state)hostnameKonsistenzDetails["clienttyp_state"]);
                    }

                    if (hostnameKonsistenzDetails.ContainsKey("wcSearchHostID") && hostnameKonsistenzDetails.ContainsKey("wcSearchHostID_state"))
                    {
                        m_ctrl.Invoke(new ADStatusControl.UpdateTextHandler(m_ctrl.UpdateControl), new object[] { m_ctrl.getTxtHostIDKonsistenz(), hostnameKonsistenzDetails["wcSearchHostID"] });
                        m_ctrl.Invoke(new ADStatusControl.UpdateStateviewHandler(m_ctrl.UpdateStateviewer), new object[] { m_ctrl.getStvHostIDKonsistenz(), hostnameKonsistenzDetails["wcSearchHostID_state"] });
                        // update plugin state with state determined in KonsistenzTest
                        updatePluginState((state)hostnameKonsistenzDetails["wcSearchHostID_state"]);

                        // The host id list is optional even when the host id itself is present; a
                        // missing key or a null entry leaves the list box unchanged.
                        if (hostnameKonsistenzDetails.ContainsKey("wcSearchHostID_list") && hostnameKonsistenzDetails["wcSearchHostID_list"] != null)
                        {
                            List<string> wcSearchHostIDList = (List<string>)hostnameKonsistenzDetails["wcSearchHostID_list"];
                            m_ctrl.Invoke(new ADStatusControl.UpdateListBoxHandler(m_ctrl.UpdateListBox), new object[] { m_ctrl.getLstHostIDKonsistenz(), wcSearchHostIDList });
                        }
                    }
                }
                else
                {
                    // In this branch the standort, clienttyp and host id fields are not touched,
                    // so they keep whatever the control last showed.
                    m_ctrl.Invoke(new ADStatusControl.UpdateTextHandler(m_ctrl.UpdateControl), new object[] { m_ctrl.getTxtCheckedHostname(), testResult.message });

                    m_ctrl.Invoke(new ADStatusControl.UpdateStateviewHandler(m_ctrl.UpdateStateviewer), new object[] { m_ctrl.getStvHostnameKonsistenz(), testResult.state });
                }
            }
            catch (InvalidOperationException)
            {
                // Invokation impossible, da Anwendung im Hintergrund bearbeitet wird.
            }
            catch (Exception eXep)
            {
                // Logged like the other handlers; UI updates already applied before the exception
                // stay on the control.
                logger.error(eXep.ToString());
            }
        }

        #endregion
    }
}
