/*
 * Reacts to remote clients asking the controller for privileges or mastership by showing or
 * closing popups on the TPU's active screen. Initialize gets the shared controller and subscribes
 * to its remote request and remote state events; both handlers hop onto the UI thread before
 * touching screens. A request with privileges is remembered in _lastRequest so a later state
 * message from the same user opens the mastership popup with that request. Exceptions in either
 * handler are logged, not rethrown.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using System;
    using System.Windows.Forms;

    public class ControllerMasterRequestHandler : Control, ITpuPlugIn
    {
        #region Variables
        private DRAVEVIO.Robotics.Paint.TPU.ITpuApplication _iTpuApplication;
        private DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller _controller;
        /// <summary>
        /// Last remote request that carried privileges; set only while a screen is active, and
        /// matched by user ID in the remote state handler.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.Controller.IRC5.RemoteRequest _lastRequest;

        #endregion

        #region ITpuPlugIn Members

        void ITpuPlugIn.Initialize(DRAVEVIO.Robotics.Paint.TPU.ITpuApplication iTpuApplication)
        {
            _iTpuApplication = iTpuApplication;

            // Initialize must run before any remote event, because both handlers use
            // _iTpuApplication and _controller.
            _controller = DRAVEVIO.Robotics.Paint.TPU.TpuWindowBaseRobot.GetController();
            _controller.OnRemoteRequest += new DRAVEVIO.Robotics.Paint.Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, DRAVEVIO.Robotics.Paint.Controller.IRC5.RemoteRequest>(m_Controller_OnRemoteRequest);
            _controller.OnRemoteState += new DRAVEVIO.Robotics.Paint.Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, DRAVEVIO.Robotics.Paint.Controller.IRC5.RemoteRequest>(m_Controller_OnRemoteState);
        }

        public ControllerMasterRequestHandler()
        {

        }
        #endregion

        private void m_Controller_OnRemoteState(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller sender, DRAVEVIO.Robotics.Paint.Controller.IRC5.RemoteRequest value)
        {
            try
            {
                // Events can arrive on a non-UI thread; BeginInvoke re-queues this same handler
                // with the same arguments on the control's thread and returns without waiting.
                if (InvokeRequired)
                {
                    BeginInvoke(new DRAVEVIO.Robotics.Paint.Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, DRAVEVIO.Robotics.Paint.Controller.IRC5.RemoteRequest>(m_Controller_OnRemoteState), new object[2] { sender, value });
                    return;
                }
                DRAVEVIO.Robotics.Paint.TPU.TpuWindowBase activeScreen = this._iTpuApplication.ActiveScreen;

                // In Manual mode remote state messages are ignored entirely, and no mastership is
                // requested or popup shown.
                if (this._controller.Mode == DRAVEVIO.Robotics.Paint.Controller.IRC5.ControllerMode.Manual)
                    return;

                // User ID 0 reclaims mastership of both RAPID and configuration and closes an open
                // remote-master popup, if it is the active one.
                if (value.UserID == 0)
                {
                    sender.Rapid.RequestMaster();
                    sender.Configuration.RequestMaster();
                    if (activeScreen != null && activeScreen.TpuGetActivePopupWindow() is DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.TpuPopupRemoteMaster)
                    {
                        (activeScreen.TpuGetActivePopupWindow() as DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.TpuPopupRemoteMaster).Finish();
                    }
                }
                else
                {
                    if (activeScreen != null)
                    {
                        DRAVEVIO.Robotics.Paint.TPU.TpuPopupBase popup;
                        // Example: a request from user 5 is stored, and a later state for user 5
                        // builds the popup from that stored request; a state for user 7 builds it
                        // from the state value itself.
                        if (_lastRequest != null && value.UserID == _lastRequest.UserID)
                            popup = new DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.TpuPopupRemoteMaster(sender, _lastRequest);
                        else
                            popup = new DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.TpuPopupRemoteMaster(sender, value);
                        popup.Initialize(this._iTpuApplication, null);
                        activeScreen.TpuShowPopup(popup);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }

        }

        private void m_Controller_OnRemoteRequest(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller sender, DRAVEVIO.Robotics.Paint.Controller.IRC5.RemoteRequest value)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new DRAVEVIO.Robotics.Paint.Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, DRAVEVIO.Robotics.Paint.Controller.IRC5.RemoteRequest>(m_Controller_OnRemoteRequest), new object[2] { sender, value });
                    return;
                }
                DRAVEVIO.Robotics.Paint.TPU.TpuWindowBase activeScreen = this._iTpuApplication.ActiveScreen;

                if (activeScreen != null)
                {
                    // Privileges other than None open a new request popup; None closes a request
                    // popup that is still on top.
                    if (value.Privileges != DRAVEVIO.Robotics.Paint.Controller.IRC5.Privileges.None)
                    {
                        // Stored before the popup is shown, so a following remote state for this
                        // user can reuse it.
                        _lastRequest = value;
                        DRAVEVIO.Robotics.Paint.TPU.TpuPopupBase popup = new DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.TpuPopupRemoteRequest(sender, value);
                        popup.Initialize(this._iTpuApplication, null);
                        activeScreen.TpuShowPopup(popup);
                    }
                    else
                    {
                        if (activeScreen.TpuGetActivePopupWindow() is DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.TpuPopupRemoteRequest)
                        {
                            (activeScreen.TpuGetActivePopupWindow() as DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.TpuPopupRemoteRequest).Finish();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }

        }
    }
} // DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
