/*
 * Restricts access while the controller's state shares a flag with a set of forbidden states. The
 * constructor subscribes to StateChanged, and each state change is forwarded as
 * AccessibilityChanged so listeners re-read Accessible and RestrictionText, which test the
 * controller's State on every call. Dispose unsubscribes and drops the controller reference. A
 * finalizer calls Dispose when it was not called explicitly.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using DRAVEVIO.Robotics.Paint.Logging;
    using DRAVEVIO.Robotics.Paint.Resources;
    using System;

    public class AccessibilityRestrictorControllerState : ITpuAccessibility, IDisposable
    {
        #region Variables
        private DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller m_Controller;
        /// <summary>
        /// Forbidden states as flags; one shared flag with the controller's State is enough to
        /// restrict.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.Controller.IRC5.ControllerState m_StatesRestricted;

        #endregion

        #region CTor
        public AccessibilityRestrictorControllerState(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller, ControllerState statesRestricted)
        {
            m_StatesRestricted = statesRestricted;
            m_Controller = controller;
            if (m_Controller != null)
            {
                m_Controller.StateChanged += new DRAVEVIO.Robotics.Paint.Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, DRAVEVIO.Robotics.Paint.Controller.IRC5.ControllerState>(m_Controller_StateChanged);
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Runs Dispose during finalization, which unsubscribes from StateChanged when Dispose was
        /// not called earlier.
        /// </summary>
        ~AccessibilityRestrictorControllerState()
        {
            Dispose();
        }
        #endregion

        #region Controller Events
        /// <summary>
        /// The new state value is not used; the handler only signals that listeners should re-read
        /// Accessible. A listener's exception is logged instead of reaching the controller's event.
        /// </summary>
        private void m_Controller_StateChanged(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller sender, DRAVEVIO.Robotics.Paint.Controller.IRC5.ControllerState value)
        {
            if (m_AccessibilityChanged != null)
            {
                try
                {
                    m_AccessibilityChanged(this);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }
        #endregion

        #region ITpuAccessibility Members
        private event DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility> m_AccessibilityChanged;

        event DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility> ITpuAccessibility.AccessibilityChanged
        {
            add
            {
                // The interface event forwards add and remove to the private event, so raising
                // m_AccessibilityChanged reaches every handler added through the interface.
                m_AccessibilityChanged += new DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility>(value);
            }
            remove
            {
                m_AccessibilityChanged -= new DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility>(value);
            }
        }


        AccessibilityState ITpuAccessibility.Accessible
        {
            get
            {
                // Restricted when State & restricted differs from Off; with no flag in common the
                // state is Accessible.
                if ((m_Controller.State & m_StatesRestricted) != ControllerState.Off)
                    return AccessibilityState.Restricted;
                else
                    return AccessibilityState.Accessible;

            }
        }

        string ITpuAccessibility.RestrictionText
        {
            get
            {
                // Empty text exactly when Accessible would report Accessible; otherwise the
                // localized restriction message.
                if ((m_Controller.State & m_StatesRestricted) == ControllerState.Off)
                    return string.Empty;
                else
                    return ResourceManager.Instance.LoadResources(this).GetString("RestrictedByControllerState");
            }
        }

        public void Dispose()
        {
            if (m_Controller != null)
            {
                m_Controller.StateChanged -= new DRAVEVIO.Robotics.Paint.Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, DRAVEVIO.Robotics.Paint.Controller.IRC5.ControllerState>(m_Controller_StateChanged);
                // Clearing the field makes a second Dispose call do nothing, since the null check
                // then skips the removal.
                m_Controller = null;
            }
        }

        #endregion
    }
} // namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
