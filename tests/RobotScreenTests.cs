/*
 * Tests two helpers that TpuWindowBaseRobot gives derived screens: showing a controller return
 * code as a message, and choosing the active Rapid task. The nested RobotScreen only exposes these
 * protected members to the tests.
 */
using DRAVEVIO.Robotics.Paint.TPU;
using Xunit;

namespace Tests
{
  public class RobotScreenTests
  {
    /// <summary>A screen of another plug-in, derived from the robot screen base.</summary>
    private class RobotScreen : TpuWindowBaseRobot
    {
      internal void ShowRobReturnCode(uint hr)
      {
        TpuShowRobReturnCode(hr);
      }

      internal DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid.Task Task
      {
        get { return ActiveTask; }
      }
    }

    [Fact]
    public void ShowsTheTextOfAFailingCodeAndNothingForSuccess()
    {
      Pendant pendant = new Pendant("<Controller><Task name='T_ROB1' motion='true'/></Controller>");
      RobotScreen screen = new RobotScreen();
      screen.Initialize(pendant.Application, null);
      // The controller XML gives T_ROB1 no program pointer, so Start returns a failing code.
      uint code = pendant.Controller.Rapid.Start();

      // This code yields no message at all.
      screen.ShowRobReturnCode(0x48000);
      Assert.Null(pendant.Application.LastMessage);
      screen.ShowRobReturnCode(code);
      Assert.Equal("The task has no program pointer.", pendant.Application.LastMessage);
      Assert.Equal(enumIndicatorType.Error, pendant.Application.LastIndicator);
      Assert.Equal(pendant.Application.LastMessage, TpuWindowBaseRobot.FormatRobReturnCode(code));
    }

    [Fact]
    public void ActiveTaskIsTheJoggedUnitsTaskElseTheFirstWithMotion()
    {
      Pendant pendant = new Pendant(
        "<Controller><Task name='T_BACK'/><Task name='T_ROB1' motion='true'/><Task name='T_ROB2' motion='true'/>" +
        "<MechanicalUnit name='ROB_2' task='T_ROB2'/><MechanicalUnit name='STN_1' task=''/></Controller>");
      RobotScreen screen = new RobotScreen();
      screen.Initialize(pendant.Application, null);

      // The first check expects ROB_2's task. Once STN_1, whose task is empty, is jogged, the
      // choice falls back to the first task with motion, so T_BACK is passed over for T_ROB1.
      Assert.Equal("T_ROB2", screen.Task.Name);
      pendant.Controller.Motion.Jogging.MechanicalUnit = "STN_1";
      Assert.Equal("T_ROB1", screen.Task.Name);
    }
  }
}
