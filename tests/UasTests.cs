/*
 * Tests that the user authorization menu follows the controller. TpuMenuUasHookUp tracks the
 * logged-in user, and MenuUas answers grant checks and raises Changed on each login and mode
 * change.
 */
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using Xunit;

namespace Tests
{
  public class UasTests
  {
    private readonly Pendant m_Pendant = new Pendant();
    private readonly TpuMenuUasHookUp m_MenuUas = new TpuMenuUasHookUp();
    private int m_Changes;

    public UasTests()
    {
      m_Pendant.Application.AddPlugIn(m_MenuUas);
      m_Pendant.Application.MenuUas.Changed += delegate { m_Changes++; };
    }

    [Fact]
    public void GrantsFollowTheLoggedInUser()
    {
      m_Pendant.Controller.UAS.Login("admin");
      Assert.Equal("admin", m_MenuUas.User.Name);
      Assert.True(m_Pendant.Application.MenuUas.CheckIfUserHasGrant("Paint"));

      m_Pendant.Controller.UAS.Login("operator");
      // Each of the two logins raised Changed once.
      Assert.Equal(2, m_Changes);
      Assert.False(m_Pendant.Application.MenuUas.CheckIfUserHasGrant("Paint"));
      Assert.True(m_Pendant.Application.MenuUas.CheckIfUserHasGrant("Edit"));
      // An empty grant name counts as held.
      Assert.True(m_Pendant.Application.MenuUas.CheckIfUserHasGrant(""));
    }

    [Fact]
    public void AutomaticGrantHoldsOutsideAutoMode()
    {
      // The default user lacks Paint, yet once the mode is manual the grant counts as held when
      // checked for Automatic, though not for Manual.
      Assert.False(m_Pendant.Application.MenuUas.CheckIfUserHasGrant("Paint", "Automatic"));
      m_Pendant.Controller.Mode = ControllerMode.Manual;
      Assert.Equal(1, m_Changes);
      Assert.True(m_Pendant.Application.MenuUas.CheckIfUserHasGrant("Paint", "Automatic"));
      Assert.False(m_Pendant.Application.MenuUas.CheckIfUserHasGrant("Paint", "Manual"));
    }
  }
}
