/*
 * Links the teach pendant keyboard and shortcut menu to RAPID execution on the robot controller.
 * Keys reach ProcessKeyDown and ProcessKeyUp through hardware keyboard callbacks hooked in
 * Initialize or, when that hookup did not happen, through the TpuKeyDown and TpuKeyUp overrides.
 * Enter, Stop and the step keys stop, start or step the default task, taking mastership only for
 * the call when it is not already held. In manual mode a run key press starts a background
 * hold-to-run loop, and the release stops it through the shared flag and event.
 */
using System;
using System.Threading;
using System.Xml;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;
using DRAVEVIO.Robotics.Paint.TPU.Hardware.PxTPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Controls.Internal;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.ProgrammableKeys;

using Buttons = DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPopupMessage.Buttons;
using Log = DRAVEVIO.Robotics.Paint.Logging.Log;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
    public class TpuKeyboardHookUp : TpuKeyboardHookupBase
    {
        #region Constants

        /// <summary>
        /// Shortcut IDs must start with this prefix followed by a one-based key number; IDs without
        /// it are ignored by the menu handlers.
        /// </summary>
        internal const string _KeyIdPrefix = "ProgrammableKeys.P";

        /// <summary>
        /// Milliseconds between key checks in the hold-to-run loop, also used as the join timeout
        /// when stopping that thread.
        /// </summary>
        private const int _HoldToRunPollRunRate = 700;

        /// <summary>
        /// Controller return code treated as success; any other code from stop, start, step or
        /// program-pointer reset is formatted and shown as an error.
        /// </summary>
        private const uint _RcOk = 0x48000;

        #endregion


        #region Fields

        /// <summary>
        /// Loop condition for the hold-to-run thread; clearing it ends the loop, which then sends
        /// Cancel.
        /// </summary>
        private bool m_doJob;
        private Thread m_threadHoldToRun;
        /// <summary>
        /// Set to wake the hold-to-run wait early, so the loop sees m_doJob cleared without waiting
        /// a full poll interval.
        /// </summary>
        private ManualResetEvent m_eventHoldToRun;

        private TpuShortcutMenu m_MenuProgrammableKeys;
        private DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller m_Controller;
        /// <summary>
        /// True once the hardware keyboard callbacks are attached; the TpuKeyDown and TpuKeyUp
        /// overrides then leave key processing to those callbacks so a key is not handled twice.
        /// </summary>
        private bool m_CallbackRegistered;
        #endregion

        #region Constructors

        public TpuKeyboardHookUp()
        {
            Log.Msg(Log.Severity.EXTENSION, this.GetType().ToString() + "::TpuKeyboardHookUp()");
            m_eventHoldToRun = new ManualResetEvent(false);
            m_doJob = true;
            m_threadHoldToRun = null;
            m_CallbackRegistered = false;
            m_MenuProgrammableKeys = null;
            // The menu is filled by ProgrammableKeys.LoadConfiguration in Initialize; its down and
            // up events feed the programmable key handlers below.
            m_MenuProgrammableKeys = new TpuShortcutMenu();
            m_MenuProgrammableKeys.OnCommnadDown += new DRAVEVIO.Robotics.Paint.TPU.EventHandler<TpuShortcutMenu, TpuShortcut>(m_MenuProgrammableKeys_OnCommnadDown);
            m_MenuProgrammableKeys.OnCommnadUp += new DRAVEVIO.Robotics.Paint.TPU.EventHandler<TpuShortcutMenu, TpuShortcut>(m_MenuProgrammableKeys_OnCommnadUp);
        }

        void m_MenuProgrammableKeys_OnCommnadUp(TpuShortcutMenu sender, TpuShortcut value)
        {
            if (!value.ID.StartsWith(_KeyIdPrefix))
            {
                return;
            }
            // Converts the one-based number after the prefix to a zero-based index, e.g.
            // "ProgrammableKeys.P3" gives the substring "3" and index 2; a non-numeric suffix
            // makes int.Parse throw.
            int index = int.Parse(value.ID.Substring(_KeyIdPrefix.Length)) - 1;
            ProgrammableKeys.ProgrammableKeys.Instance.OnKeyUp(index);
        }

        void m_MenuProgrammableKeys_OnCommnadDown(TpuShortcutMenu sender, TpuShortcut value)
        {
            if (!value.ID.StartsWith(_KeyIdPrefix))
            {
                return;
            }
            // Same index mapping as the key-up handler, so down and up for one shortcut reach the
            // same programmable key.
            int index = int.Parse(value.ID.Substring(_KeyIdPrefix.Length)) - 1;
            ProgrammableKeys.ProgrammableKeys.Instance.OnKeyDown(index);
        }

        #endregion

        #region Support Functions

        /// <summary>
        /// Wakes the loop to see m_doJob cleared and waits for it to send Cancel; only a thread
        /// that has not ended within one poll interval is aborted.
        /// </summary>
        private void _StopHoldToRun()
        {
            try
            {
                if (m_threadHoldToRun == null)
                {
                    return;
                }
                // The flag is cleared before the loop is woken so that, once awake, it leaves the
                // loop and sends Cancel.
                m_doJob = false;
                m_eventHoldToRun.Set();
                m_threadHoldToRun.Join(_HoldToRunPollRunRate);
                m_threadHoldToRun.Abort();
                m_threadHoldToRun = null;
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }
        }

        private void _StartHoldToRun()
        {
            // Any running hold-to-run thread is stopped first, so only the newest thread polls the
            // keys and m_threadHoldToRun refers to it.
            _StopHoldToRun();
            // The stop above sets the event, so it must be reset here; otherwise the new loop's
            // first wait would return at once.
            m_eventHoldToRun.Reset();
            m_doJob = true;
            m_threadHoldToRun = new Thread(new ThreadStart(_HoldToRun));
            m_threadHoldToRun.Name = "HoldToRun";
            // A background thread does not keep the process alive.
            m_threadHoldToRun.IsBackground = true;
            m_threadHoldToRun.Start();
        }

        /// <summary>
        /// Runs on the hold-to-run thread. It sends Prepare once, then sends Ok after each poll
        /// interval in which Enter or a step key is still held, and sends Cancel after m_doJob is
        /// cleared. Exceptions from the controller or the keyboard end the thread silently.
        /// </summary>
        private void _HoldToRun()
        {
            DRAVEVIO.Robotics.Paint.TPU.Hardware.Hardware tpu = m_iTpuApplication.Hardware as DRAVEVIO.Robotics.Paint.TPU.Hardware.Hardware;
            try
            {
                m_Controller.Rapid.HoldToRun = DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid.HoldToRunCommand.Prepare;
                while (m_doJob)
                {
                    // The event is set when hold-to-run stops, to wake the wait early; an early
                    // wake sends no Ok.
                    if (m_eventHoldToRun.WaitOne(_HoldToRunPollRunRate, false))
                    {
                    }
                    else
                    {
                        // Only a timed-out wait reaches this check, so Ok is sent at most once per
                        // poll interval.
                        if (tpu.Keyboard.IsKeypressed(enumKeys.KEY_ENTER)
                            || tpu.Keyboard.IsKeypressed(enumKeys.KEY_STEPBACKWARD)
                            || tpu.Keyboard.IsKeypressed(enumKeys.KEY_STEPFORWARD))
                        {
                            m_Controller.Rapid.HoldToRun = DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid.HoldToRunCommand.Ok;
                        }
                    }
                }
                m_Controller.Rapid.HoldToRun = DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid.HoldToRunCommand.Cancel;
            }
            catch { }
        }
        #endregion
        #region ITpuPlugIn Members



        public override bool Initialize(ITpuApplication tpuApplication, XmlElement xmlElement)
        {
            Log.Msg(Log.Severity.EXTENSION, this.GetType().ToString() + "::Initialize(...)");
            // Initialization fails if the base fails or the controller cannot be obtained; a
            // failure while loading the programmable key configuration is only logged.
            if (!base.Initialize(tpuApplication, xmlElement))
            {
                return false;
            }

            try
            {
                m_Controller = TpuWindowBaseRobot.GetController();
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
                return false;
            }

            try
            {
                ProgrammableKeys.ProgrammableKeys.Instance.LoadConfiguration(tpuApplication, m_Controller, m_MenuProgrammableKeys);
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }


            // Keyboard callbacks are attached only when the hardware is this type; otherwise
            // m_CallbackRegistered stays false and keys are processed from the TpuKeyDown and
            // TpuKeyUp overrides.
            DRAVEVIO.Robotics.Paint.TPU.Hardware.PxTPU.Hardware tpu = tpuApplication.Hardware as DRAVEVIO.Robotics.Paint.TPU.Hardware.PxTPU.Hardware;
            if (tpu != null)
            {
                Log.Msg(Log.Severity.EXTENSION, this.GetType().ToString() + "::Initialize(...): Hooking up callback functions");
                try
                {
                    (tpu.Keyboard as Keyboard).OnKeyDown += new Handler<Keyboard,TpuKeyEventArgs>(TpuKeyboardHookUp_OnKeyDown);
                    (tpu.Keyboard as Keyboard).OnKeyUp += new Handler<Keyboard, TpuKeyEventArgs>(TpuKeyboardHookUp_OnKeyUp);
                    m_CallbackRegistered = true;
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);
                }
            }
            //  else no key down and key up

            return true;

        }

        void TpuKeyboardHookUp_OnKeyUp(Keyboard sender, TpuKeyEventArgs value)
        {
            ProcessKeyUp(value);
        }

        void TpuKeyboardHookUp_OnKeyDown(Keyboard sender, TpuKeyEventArgs value)
        {
            ProcessKeyDown(value);
        }


        /// <summary>
        /// Looks up a localized string for this plug-in; when no resources load, the ID itself is
        /// returned wrapped in double quotes so the missing text is still visible.
        /// </summary>
        private string GetString(string id)
        {
            DRAVEVIO.Robotics.Paint.Resources.Resources resources = DRAVEVIO.Robotics.Paint.Resources.ResourceManager.Instance.LoadResources(this);
            if (resources == null)
            {
                return string.Format("\"{0}\"", id);
            }
            return resources.GetString(id);
        }

        /// <summary>
        /// Subscribers see a key before this class acts on it; the first one that returns true
        /// consumes the key.
        /// </summary>
        public event TpuKeyEventHandler OnTpuKeyDown;

        /// <summary>
        /// The order is base handling, then OnTpuKeyDown subscribers, then the quick menu key, then
        /// the controller keys unless the hardware callbacks already handle them. If a subscriber
        /// throws, the exception is logged and the remaining subscribers are skipped, but
        /// processing continues below.
        /// </summary>
        public override bool TpuKeyDown(TpuKeyEventArgs tpuKey)
        {
            if (base.TpuKeyDown(tpuKey))
            {
                return true;
            }
            try
            {
                if (OnTpuKeyDown != null)
                {
                    foreach (Delegate callback in OnTpuKeyDown.GetInvocationList())
                    {
                        if ((callback as TpuKeyEventHandler)(this, tpuKey.KeyData))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }

            if (tpuKey.KeyData == enumKeys.KEY_MENUQUICK)
            {
                // The programmable keys menu is shown only when it has items.
                if (m_MenuProgrammableKeys.SubItems != 0)
                {
                    m_iTpuApplication.SetShortcutMenu(m_MenuProgrammableKeys);
                }
            }
            if (m_CallbackRegistered)
            {
                return false;
            }

            return ProcessKeyDown(tpuKey);
        }

        /// <summary>
        /// Handles Enter, Stop, step forward and step backward and returns true for them. Other
        /// keys and exceptions return false, as does a run key on the editor screen when the
        /// default task has no program pointer module, so the key can be handled elsewhere.
        /// </summary>
        private bool ProcessKeyDown(TpuKeyEventArgs tpuKey)
        {
            uint code;
            Rapid rapid;
            bool releaseMaster;
            try
            {
                rapid = m_Controller.Rapid;
                if ((tpuKey.KeyData == enumKeys.KEY_ENTER)
                     || (tpuKey.KeyData == enumKeys.KEY_STOP)
                     || (tpuKey.KeyData == enumKeys.KEY_STEPFORWARD)
                     || (tpuKey.KeyData == enumKeys.KEY_STEPBACKWARD))
                {
                    //restart (or re-use, no-reset of pp in STOP) the default task through KEY_ENTER:
                    if (tpuKey.KeyData == enumKeys.KEY_STOP)
                    {
                        try
                        {
                            //special coding for stop, (stand still first)
                            if ((code = rapid.Stop()) != _RcOk)
                            {
                                m_iTpuApplication.TpuShowMessage(TpuWindowBaseRobot.FormatRobReturnCode(code), enumIndicatorType.Error);
                                return true;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        catch { }
                    }
                    // Records whether this call takes mastership, so it is released at the end and
                    // a mastership held before the key press is kept.
                    releaseMaster = !rapid.IsMaster; //true if this is the first time we grab mastership
                    //try to become master
                    if (releaseMaster && !rapid.RequestMaster(out code) && code != 0xC0048410 && code != _RcOk)
                    {
                        m_iTpuApplication.TpuShowMessage(TpuWindowBaseRobot.FormatRobReturnCode(code),
                            enumIndicatorType.Error);
                        return true;
                    }
                    if (tpuKey.KeyData == enumKeys.KEY_STOP)
                    {
                        try
                        {
                            if ((code = rapid.Stop()) != _RcOk)
                            {
                                m_iTpuApplication.TpuShowMessage(TpuWindowBaseRobot.FormatRobReturnCode(code), enumIndicatorType.Error);
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            // On the editor screen, a default task without a program pointer
                            // module leaves the key unhandled here; mastership taken above is
                            // released first so it is not left held.
                            if (m_iTpuApplication.ActiveScreen != null && m_iTpuApplication.ActiveScreen.Name != null
                                && m_iTpuApplication.ActiveScreen.Name == "TpuWndEditor")
                            {
                                foreach (DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid.Task task in rapid.Tasks)
                                {
                                    if (task.Name == rapid.DefaultTask.Name)
                                    {
                                        if (string.IsNullOrEmpty(task.ProgramPointer.Module))
                                        {
                                            if (releaseMaster)
                                            {
                                                rapid.ReleaseMaster();
                                            }
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        catch { }

                        // Preset to success so that the message below appears only when a
                        // controller call returned another code; an Enter that opens the popup
                        // shows no message.
                        code = _RcOk;
                        switch (tpuKey.KeyData)
                        {
                            case enumKeys.KEY_ENTER:
                                try
                                {
                                    // Start runs only when the default task has a program pointer
                                    // in a module; otherwise a popup is shown on the GUI thread,
                                    // and its result is acted on in ActiveScreen_OnPopupFinished.
                                    if (rapid.DefaultTask != null && rapid.DefaultTask.ProgramPointer != null
                                        && !string.IsNullOrEmpty(rapid.DefaultTask.ProgramPointer.Module))
                                    {
                                        code = rapid.Start();
                                    }
                                    else
                                    {
                                        if ((m_iTpuApplication != null) && (m_iTpuApplication.ActiveScreen != null))
                                        {
                                            m_iTpuApplication.ActiveScreen.BeginInvoke(new GuiDelegate(delegate()
                                            {
                                                // Subscribed before the popup is shown so its result
                                                // is not missed; the handler removes itself.
                                                m_iTpuApplication.ActiveScreen.OnPopupFinished += new EventHandler<TpuPopupBaseEventArgs>(ActiveScreen_OnPopupFinished);
                                                TpuPopupMessage popup = new TpuPopupMessage(GetString("MissingProgramPointer"), Buttons.OK | Buttons.Cancel | (Buttons)0x100, Buttons.OK, "MissingProgramPointer");
                                                m_iTpuApplication.ActiveScreen.TpuShowPopup(popup, TpuPopupLocation.Center);
                                            }));
                                        }
                                    }
                                }
                                catch { }
                                break;
                            case enumKeys.KEY_STEPFORWARD:
                                try
                                {
                                    code = rapid.StepForward();
                                }
                                catch { }
                                break;
                            case enumKeys.KEY_STEPBACKWARD:
                                try
                                {
                                    code = rapid.StepBackward();
                                }
                                catch { }
                                break;
                        }

                        try
                        {
                            if (code != _RcOk)
                            {
                                m_iTpuApplication.TpuShowMessage(TpuWindowBaseRobot.FormatRobReturnCode(code), enumIndicatorType.Error);
                            }
                            // In manual mode every run key press starts the hold-to-run loop, and
                            // ProcessKeyUp stops it on release.
                            if (m_Controller.Mode == ControllerMode.Manual)
                            {
                                m_doJob = true;
                                m_eventHoldToRun.Reset();
                                _StartHoldToRun();
                            }
                        }
                        catch (Exception exc)
                        {
                            Log.Exception(exc);
                        }
                    }
                    // Only mastership acquired by this call is released.
                    if (releaseMaster)
                    {
                        rapid.ReleaseMaster();
                    }
                    return true; //we handled the key here, so keyboard hookup need not
                }
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }
            return false;

        }
        public delegate void GuiDelegate();

        void ActiveScreen_OnPopupFinished(object sender, TpuPopupBaseEventArgs e)
        {
            // Unsubscribes first so the handler runs once for each popup shown from
            // ProcessKeyDown.
            m_iTpuApplication.ActiveScreen.OnPopupFinished -= new EventHandler<TpuPopupBaseEventArgs>(ActiveScreen_OnPopupFinished);
            if (m_Controller != null && m_Controller.Rapid != null && e.Popup != null)
            {
                TpuPopupMessage popupMessage = e.Popup as TpuPopupMessage;
                if (popupMessage == null)
                {
                    return;
                }
                // OK starts the default task after resetting its program pointer, Cancel starts it
                // without a reset, and any other result does nothing; the start runs on a
                // thread-pool thread rather than on the thread raising this event.
                switch (popupMessage.Result)
                {
                    case Buttons.OK:
                        System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state)
                        {
                            try
                            {
                                StartTask(m_Controller.Rapid.DefaultTask, true);
                            }
                            catch (Exception exc)
                            {
                                Log.Exception(exc);
                            }
                        });
                        break;
                    case Buttons.Cancel:
                        System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state)
                        {
                            try
                            {
                                StartTask(m_Controller.Rapid.DefaultTask, false);
                            }
                            catch (Exception exc)
                            {
                                Log.Exception(exc);
                            }
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// Takes mastership if it is not already held, optionally resets the program pointer,
        /// starts execution, and releases mastership only if it was taken here. A failed reset is
        /// shown but the start is still attempted; a null task does nothing.
        /// </summary>
        private void StartTask(Task task, bool doResetProgramPointer)
        {
            if (task == null)
                return;
            bool releaseMaster;
            if (m_Controller.Rapid.IsMaster)
            {
                releaseMaster = false;
            }
            else
            {
                releaseMaster = true;
            }

            if (releaseMaster)
            {
                m_Controller.Rapid.RequestMaster();
            }
            uint code = 0;
            if (doResetProgramPointer)
            {
                code = task.ResetProgramPointer();
                if (code != _RcOk)
                {
                    m_iTpuApplication.TpuShowMessage(TpuWindowBaseRobot.FormatRobReturnCode(code), enumIndicatorType.Error);
                }
            }
            code = m_Controller.Rapid.Start();
            if (code != _RcOk)
            {
                m_iTpuApplication.TpuShowMessage(TpuWindowBaseRobot.FormatRobReturnCode(code), enumIndicatorType.Error);
            }

            if (releaseMaster)
            {
                task.Rapid.ReleaseMaster();
            }
        }

        /// <summary>
        /// Mirrors TpuKeyDown: base handling first, the quick menu key refreshes the shortcut menu,
        /// and controller keys go to ProcessKeyUp only when no hardware callback is registered.
        /// </summary>
        public override bool TpuKeyUp(TpuKeyEventArgs tpuKey)
        {
            if (base.TpuKeyUp(tpuKey))
            {
                return true;
            }
            
            if (tpuKey.KeyData == enumKeys.KEY_MENUQUICK)
            {
                m_iTpuApplication.UpdateShortcutMenu();
            }
            if (m_CallbackRegistered)
            {
                return false;
            }
            return ProcessKeyUp(tpuKey);
        }

        /// <summary>
        /// Run keys are reported as handled on release in every mode; only manual mode has a
        /// hold-to-run loop to stop.
        /// </summary>
        private bool ProcessKeyUp(TpuKeyEventArgs tpuKey)
        {
            if ((tpuKey.KeyData == enumKeys.KEY_ENTER)
                    || (tpuKey.KeyData == enumKeys.KEY_STOP)
                    || (tpuKey.KeyData == enumKeys.KEY_STEPFORWARD)
                    || (tpuKey.KeyData == enumKeys.KEY_STEPBACKWARD))
            {
                if (m_Controller.Mode == ControllerMode.Manual)
                {
                    m_doJob = false;
                    m_eventHoldToRun.Set();
                    _StopHoldToRun();
                }
                return true;
            }
            return false;
        }

        #endregion

    }
}
