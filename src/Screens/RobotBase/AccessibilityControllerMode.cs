/*
 * Reports accessible only while the controller's current mode shares a flag with a required set of
 * modes, and restricted otherwise. The constructor subscribes to ModeChanged, and each mode change
 * becomes an AccessibilityChanged notification. Listeners then read Accessible and
 * RestrictionText, which both query the controller's Mode again rather than caching it.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
  using DRAVEVIO.Robotics.Paint.Controller.IRC5;
  using DRAVEVIO.Robotics.Paint.Logging;
  using DRAVEVIO.Robotics.Paint.Resources;
  using System;

  public class AccessibilityControllerMode : ITpuAccessibility, IDisposable
  {
    private Controller m_Controller;
    /// <summary>
    /// Flag set of acceptable modes, and one overlapping flag is enough: with Manual required and
    /// the controller in Manual, Mode &amp; required is Manual rather than Off, so the result is
    /// Accessible.
    /// </summary>
    private ControllerMode m_ModesRequired;

    public AccessibilityControllerMode(Controller controller, ControllerMode modesRequired)
    {
      this.m_ModesRequired = modesRequired;
      this.m_Controller = controller;
      if (this.m_Controller != null)
      {
        this.m_Controller.ModeChanged += new DRAVEVIO.Robotics.Paint.Handler<Controller, ControllerMode,AutoConditionRequest[]>(this.m_Controller_ModeChanged);
      }
    }

    /// <summary>
    /// The new mode and the condition requests are ignored; listeners re-read Accessible. A
    /// listener's exception is logged here so it does not propagate back into the controller
    /// raising ModeChanged.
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
        // Delegate.Combine on a null list returns just the new handler, and Delegate.Remove
        // returns the list unchanged when the handler is absent.
        this.m_AccessibilityChanged = (DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility>)Delegate.Combine(this.m_AccessibilityChanged, value);
      }
      remove
      {
        this.m_AccessibilityChanged = (DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility>)Delegate.Remove(this.m_AccessibilityChanged, value);
      }
    }

    event DRAVEVIO.Robotics.Paint.Handler<ITpuAccessibility> m_AccessibilityChanged;

    AccessibilityState ITpuAccessibility.Accessible
    {
      get
      {
        if ((this.m_Controller.Mode & this.m_ModesRequired) == ControllerMode.Off)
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
        // Same test as Accessible, so the text is empty exactly when the state is Accessible.
        if ((this.m_Controller.Mode & this.m_ModesRequired) != ControllerMode.Off)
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
        // A newly built delegate still removes the earlier one, because delegates compare equal by
        // target and method.
        this.m_Controller.ModeChanged -= new DRAVEVIO.Robotics.Paint.Handler<Controller, ControllerMode,AutoConditionRequest[]>(this.m_Controller_ModeChanged);
      }
    }
  }
} // namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
