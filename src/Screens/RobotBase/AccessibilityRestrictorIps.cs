/*
 * Restricts access unless the IPS main node is online. It subscribes to the IPS state change event
 * and records only whether the latest new state is Online. Every state change then raises
 * AccessibilityChanged.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
    using DRAVEVIO.Robotics.Paint.Resources;
    using ici;
    using ici.ips;

    public class AccessibilityRestrictorIps : ITpuAccessibility
    {
        #region Variables
        private IPS _ips = null;
        private bool _accessible = false;

        #endregion

        #region CTor
        public AccessibilityRestrictorIps(IPS ips)
        {
            _ips = ips;
            _ips.OnStateChange += new OnStateChangeDelegate(_ips_OnStateChange);
            // Evaluates the current main node state once at construction, so _accessible is
            // correct before the first state change arrives; the old state argument is not used.
            _ips_OnStateChange(_ips.MainNode, _ips.MainNode.State, NodeState.Uninitialized);
        }
        #endregion

        #region Event Handlers
        private void FireAccessibilityChanged()
        {
            if (AccessibilityChanged != null)
            {
                AccessibilityChanged(this);
            }
        }

        private void _ips_OnStateChange(IciNode node, NodeState newState, NodeState oldState)
        {
            if (node == null) return;
            // Only Online counts as accessible, and the event fires even when the value did not
            // change.
            _accessible = (newState == NodeState.Online);
            FireAccessibilityChanged();
        }
        #endregion

        #region ITpuAccessibility Members

        public event DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility> AccessibilityChanged;

        public AccessibilityState Accessible
        {
            get
            {
                if (_accessible == false)
                    return AccessibilityState.Restricted;
                else
                    return AccessibilityState.Accessible;
            }
        }

        public string RestrictionText
        {
            get
            {
                // Returned regardless of _accessible.
                return DRAVEVIO.Robotics.Paint.Resources.ResourceManager.Instance.LoadResources(this).GetString("RestrictedByIpsNotOnline");
            }
        }
        #endregion
    }
} // DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
