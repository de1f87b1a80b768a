/*
 * Checks the accessibility objects that gate pendant screens against the controller mode,
 * controller state, process network and user grants. Each test reads Accessible and
 * RestrictionText before and after the watched condition changes. Watch adds every
 * AccessibilityChanged event from all objects watched in a test to one counter, so each asserted
 * count is a sum over those objects. xUnit builds a new instance for each test, so each test
 * starts with its own Pendant and a zero count.
 */
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using ici;
using ici.ips;
using Xunit;

namespace Tests
{
  public class AccessibilityTests
  {
    private readonly Pendant m_Pendant = new Pendant();
    /// <summary>
    /// Counts events only from the moment an object is passed to Watch.
    /// </summary>
    private int m_Changes;

    private ITpuAccessibility Watch(ITpuAccessibility accessibility)
    {
      accessibility.AccessibilityChanged += delegate { m_Changes++; };
      return accessibility;
    }

    [Fact]
    public void ControllerModeRequiredAndRestricted()
    {
      // The object that requires Manual and the one restricted by Manual start in opposite states,
      // because the fixture's controller is not in Manual at first.
      ITpuAccessibility required = Watch(new AccessibilityControllerMode(m_Pendant.Controller, ControllerMode.Manual));
      ITpuAccessibility restricted = Watch(new AccessibilityRestrictorControllerMode(m_Pendant.Controller, ControllerMode.Manual));
      Assert.Equal(AccessibilityState.Restricted, required.Accessible);
      Assert.Equal("Not available in the controller's current operating mode.", required.RestrictionText);
      Assert.Equal(AccessibilityState.Accessible, restricted.Accessible);
      Assert.Equal("", restricted.RestrictionText);

      // A single mode change gives one event from each of the two watched objects, hence 2.
      m_Pendant.Controller.Mode = ControllerMode.Manual;
      Assert.Equal(2, m_Changes);
      Assert.Equal(AccessibilityState.Accessible, required.Accessible);
      Assert.Equal("", required.RestrictionText);
      Assert.Equal(AccessibilityState.Restricted, restricted.Accessible);
      Assert.Equal("Not available in the controller's current operating mode.", restricted.RestrictionText);
    }

    [Fact]
    public void ControllerStateRestrictsUntilDisposed()
    {
      // The restrictor is kept under its own type so that it can be disposed below.
      AccessibilityRestrictorControllerState restrictor = new AccessibilityRestrictorControllerState(m_Pendant.Controller, ControllerState.PowerFail);
      ITpuAccessibility accessibility = Watch(restrictor);
      Assert.Equal(AccessibilityState.Accessible, accessibility.Accessible);

      m_Pendant.Controller.State = ControllerState.PowerFail;
      Assert.Equal(1, m_Changes);
      Assert.Equal(AccessibilityState.Restricted, accessibility.Accessible);
      Assert.Equal("Not available in the controller's current state.", accessibility.RestrictionText);

      // After Dispose, a state change raises no further event, so the count stays at 1.
      restrictor.Dispose();
      m_Pendant.Controller.State = ControllerState.MotorsOn;
      Assert.Equal(1, m_Changes);
    }

    [Fact]
    public void IpsOnlineFromTheStart()
    {
      IPS ips = new IPS();
      // The node is online before the restrictor is built, so it starts Accessible, and only the
      // later change to Offline is counted.
      ips.MainNode.State = NodeState.Online;
      ITpuAccessibility accessibility = Watch(new AccessibilityRestrictorIps(ips));
      Assert.Equal(AccessibilityState.Accessible, accessibility.Accessible);

      ips.MainNode.State = NodeState.Offline;
      Assert.Equal(1, m_Changes);
      Assert.Equal(AccessibilityState.Restricted, accessibility.Accessible);
      Assert.Equal("Not available while the process network is not online.", accessibility.RestrictionText);
    }

    [Fact]
    public void UasHiddenUntilAUserWithTheGrantLogsIn()
    {
      // Without a logged-in user a grant restrictor is Hidden rather than Restricted, and its text
      // names the grant "Paint" as 'Paint process'.
      ITpuAccessibility paint = Watch(new AccessibilityRestrictorUAS("Paint"));
      ITpuAccessibility unknown = Watch(new AccessibilityRestrictorUAS("Unknown"));
      Assert.Equal(AccessibilityState.Hidden, paint.Accessible);
      Assert.Equal("The logged-in user lacks the grant 'Paint process'.", paint.RestrictionText);

      // The test expects "operator" to leave "Paint" hidden while the name "Unknown" becomes
      // accessible.
      m_Pendant.Controller.UAS.Login("operator");
      Assert.Equal(AccessibilityState.Hidden, paint.Accessible);
      Assert.Equal(AccessibilityState.Accessible, unknown.Accessible);
      m_Pendant.Controller.UAS.Login("admin");
      Assert.Equal(AccessibilityState.Accessible, paint.Accessible);
      // Two events in all, matching the two objects whose state changed: "Unknown" at the first
      // login and "Paint" at the second.
      Assert.Equal(2, m_Changes);

      m_Pendant.Controller.UAS.Logoff();
      // The test expects logging off to leave "Paint" accessible.
      Assert.Equal(AccessibilityState.Accessible, paint.Accessible);
    }
  }
}
