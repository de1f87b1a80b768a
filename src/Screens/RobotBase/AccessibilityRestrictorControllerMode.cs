/*
 * Inverse of the required-mode check: reports restricted while the controller's mode shares any
 * flag with a set of forbidden modes, and accessible otherwise. Mode changes from the controller
 * are forwarded as AccessibilityChanged, and both Accessible and RestrictionText read the
 * controller's Mode on each call.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
  using DRAVEVIO.Robotics.Paint.Controller.IRC5;
  using DRAVEVIO.Robotics.Paint.Logging;
  using DRAVEVIO.Robotics.Paint.Resources;
  using System;

  public class AccessibilityRestrictorControllerMode : ITpuAccessibility, IDisposable
  {
    private Controller m_Controller;
    /// <summary>
    /// Forbidden modes as flags: with Manual restricted and the controller in Manual, Mode &amp;
    /// restricted is Manual rather than Off, so the result is Restricted; any mode without that
    /// flag gives Accessible.
    /// </summary>
    private ControllerMode m_ModesRestricted;

    public AccessibilityRestrictorControllerMode(Controller controller, ControllerMode modesRestricted)
    {
      this.m_ModesRestricted = modesRestricted;
      this.m_Controller = controller;
      if (this.m_Controller != null)
      {
        // Subscribes until Dispose; until then the controller keeps this object alive.
        this.m_Controller.ModeChanged += new DRAVEVIO.Robotics.Paint.Handler<Controller, ControllerMode,AutoConditionRequest[]>(this.m_Controller_ModeChanged);
      }
    }

    /// <summary>
    /// Only the fact of a change is forwarded; listeners read the new state themselves. A
    /// listener's exception is logged rather than thrown back into the controller's event.
    /// </summary>
    private void m_Controller_ModeChanged(Controller sender, ControllerMode value, AutoConditionRequest[] conditions)
    {
      if (this.m_AccessibilityChanged != null)
      {
        try
        {
          this.m_AccessibilityChanged(this);
        }
        catch (Exception ex)
        {
          Log.Exception(ex);
        }
      }
    }

    event DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility> ITpuAccessibility.AccessibilityChanged
    {
      add
      {
        this.m_AccessibilityChanged = (DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility>)Delegate.Combine(this.m_AccessibilityChanged, value);
      }
      remove
      {
        // Removing a handler that was never added leaves the list as it is, because
        // Delegate.Remove returns its source unchanged.
        this.m_AccessibilityChanged = (DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility>)Delegate.Remove(this.m_AccessibilityChanged, value);
      }
    }

    event DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility> m_AccessibilityChanged;

    AccessibilityState ITpuAccessibility.Accessible
    {
      get
      {
        if ((this.m_Controller.Mode & this.m_ModesRestricted) != ControllerMode.Off)
        {
          return AccessibilityState.Restricted;
        }
        return AccessibilityState.Accessible;
      }
    }

    string ITpuAccessibility.RestrictionText
    {
      get
      {
        // Mirrors Accessible: no overlap with the restricted modes means empty text, any overlap
        // gives the localized restriction message.
        if ((this.m_Controller.Mode & this.m_ModesRestricted) == ControllerMode.Off)
        {
          return string.Empty;
        }
        return ResourceManager.Instance.LoadResources(this).GetString("RestrictedByControllerMode");
      }
    }

    /// <summary>
    /// Stops listening to the controller's mode changes; safe to call twice.
    /// </summary>
    public void Dispose()
    {
      if (this.m_Controller != null)
      {
        // Removal matches the subscription in the constructor because delegates with the same
        // target and method are equal.
        this.m_Controller.ModeChanged -= new DRAVEVIO.Robotics.Paint.Handler<Controller, ControllerMode,AutoConditionRequest[]>(this.m_Controller_ModeChanged);
      }
    }
  }
} // namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
