/*
 * Hides a TPU element unless the logged-in user holds a given application grant in the
 * controller's user authorization system. It listens for user changes, re-checks the grant for
 * each real user, and raises AccessibilityChanged only when the result flips. Until the first such
 * change, the element stays hidden.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using DRAVEVIO.Robotics.Paint.Resources;
    using UAS = DRAVEVIO.Robotics.Paint.Controller.IRC5.UAS;

    public class AccessibilityRestrictorUAS : ITpuAccessibility, System.IDisposable
    {
        #region Variables
        private Controller _controller;
        private string _applicationGrant;
        /// <summary>
        /// Starts false, so Accessible returns Hidden until a user change grants access.
        /// </summary>
        private bool _accessible = false;
        #endregion

        #region CTor

        /// <summary>
        /// Uses the shared TPU controller, which is created and connected on first use, so this
        /// constructor can block or throw while connecting.
        /// </summary>
        public AccessibilityRestrictorUAS(string applicationGrant)
            : this(DRAVEVIO.Robotics.Paint.TPU.Controller.GetController(), applicationGrant)
        {
        }

        public AccessibilityRestrictorUAS(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller, string applicationGrant)
        {
            _controller = controller;
            _applicationGrant = applicationGrant;
            _controller.UAS.UserChanged += new DRAVEVIO.Robotics.Paint.Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, UAS.User>(UAS_UserChanged);
        }
        #endregion

        #region Event Handlers

        private void CheckUserApplicationGrant(DRAVEVIO.Robotics.Paint.Controller.IRC5.UAS.User user)
        {
            bool newAccessToGroup = false;

            // When the authorization system does not know the grant at all, access is allowed;
            // otherwise the current user's grant decides. The user argument itself is not
            // consulted.
            if (!_controller.UAS.CheckUasApplicationGrant(_applicationGrant))
                newAccessToGroup = true;
            else
                newAccessToGroup = _controller.UAS.CheckUserApplicationGrant(_applicationGrant);

            // Fires only on a real change: a second user with the same grant result raises
            // nothing.
            if (newAccessToGroup != _accessible)
            {
                _accessible = newAccessToGroup;
                FireAccessibilityChanged();
            }
        }

        private void FireAccessibilityChanged()
        {
            if (AccessibilityChanged != null)
            {
                AccessibilityChanged(this);
            }
        }
        #endregion

        #region Controller Event Handlers
        private void UAS_UserChanged(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller sender, UAS.User user)
        {
            // Null users and the None user are skipped, so _accessible keeps its last value when
            // no user is logged in.
            if (user != null && user.Name != UAS.User.None.Name)
            {
                CheckUserApplicationGrant(user);
            }
        }
        #endregion

        #region ITpuAccessibility Members

        public event DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility> AccessibilityChanged;

        public AccessibilityState Accessible
        {
            get
            {
                // Denied access hides the element rather than showing it restricted.
                if (_accessible == false)
                    return AccessibilityState.Hidden;
                else
                    return AccessibilityState.Accessible;
            }
        }

        public string RestrictionText
        {
            get
            {
                string description = ResourceManager.Instance.LoadResources(this).GetString("AccessRestricted");
                string grant = _controller.UAS.GetApplicationGrantDescription(_applicationGrant);
                // The resource text is used as a format with the grant description as its first
                // argument; an empty resource falls back to the grant description alone.
                if (description.Length > 0)
                    return string.Format(description, grant);
                else
                    return grant;
            }

        }

        /// <summary>
        /// Stops listening to the controller's user changes; safe to call twice.
        /// </summary>
        public void Dispose()
        {
            _controller.UAS.UserChanged -= new DRAVEVIO.Robotics.Paint.Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, UAS.User>(UAS_UserChanged);
        }
        #endregion

    }
} // namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
