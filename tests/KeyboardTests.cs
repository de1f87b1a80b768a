/*
 * Tests TpuKeyboardHookUp, which receives every key press the keyboard reports through the
 * application. Key presses and releases a key at once. Each test checks the command recorded by
 * the controller's Rapid, the mastership left afterwards and the message shown. The private
 * constructor builds a fixture from any XML, so tests that need a task without a program pointer
 * create a second instance with that XML and run a private method on it.
 */
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using Xunit;

namespace Tests
{
  public class KeyboardTests
  {
    private readonly Pendant m_Pendant;
    private readonly Rapid m_Rapid;

    public KeyboardTests()
      : this(Pendant.Xml)
    {
    }

    private KeyboardTests(string xml)
    {
      m_Pendant = new Pendant(xml);
      TpuKeyboardHookUp hookUp = new TpuKeyboardHookUp();
      // The hook-up must initialize with a null second argument before it is registered with the
      // application.
      Assert.True(hookUp.Initialize(m_Pendant.Application, null));
      m_Pendant.Application.AddKeyboardHookUp(hookUp);
      m_Rapid = m_Pendant.Controller.Rapid;
    }

    private void Key(enumKeys key)
    {
      // PressKey and ReleaseKey forward to the hook-ups only when the keyboard reports the key as
      // changed.
      m_Pendant.Application.PressKey(key);
      m_Pendant.Application.ReleaseKey(key);
    }

    [Fact]
    public void StartStopAndStepReachTheControllerAndMastershipIsReleased()
    {
      Key(enumKeys.KEY_ENTER);
      Assert.Equal("Start", m_Rapid.LastCommand);
      Key(enumKeys.KEY_STOP);
      Assert.Equal("Stop", m_Rapid.LastCommand);
      Key(enumKeys.KEY_STEPBACKWARD);
      Assert.Equal("StepBackward", m_Rapid.LastCommand);
      // Mastership taken for these commands is given back unless it was requested beforehand, as
      // in the step that follows.
      Assert.False(m_Rapid.IsMaster);

      m_Rapid.RequestMaster();
      Key(enumKeys.KEY_STEPFORWARD);
      Assert.Equal("StepForward", m_Rapid.LastCommand);
      Assert.True(m_Rapid.IsMaster);
      Assert.Null(m_Pendant.Application.LastMessage);
    }

    [Fact]
    public void FailingCodeIsShownWithItsTextAndTheEditorGetsTheKey()
    {
      new KeyboardTests("<Controller><Task name='T_ROB1' motion='true' mainModule='Main'/></Controller>").StepShowsError();
    }

    private void StepShowsError()
    {
      Key(enumKeys.KEY_STEPFORWARD);
      // The step fails, so no command is recorded; the failure text is shown as an error.
      Assert.Null(m_Rapid.LastCommand);
      Assert.Equal("The task has no program pointer.", m_Pendant.Application.LastMessage);
      Assert.Equal(enumIndicatorType.Error, m_Pendant.Application.LastIndicator);

      // The editor takes start and step keys itself while there is no program pointer.
      m_Pendant.Screen.Name = "TpuWndEditor";
      Key(enumKeys.KEY_ENTER);
      Assert.Null(m_Rapid.LastCommand);
      Assert.False(m_Rapid.IsMaster);
    }

    [Fact]
    public void HoldToRunInManualModeWhileTheKeyIsHeld()
    {
      m_Pendant.Controller.Mode = ControllerMode.Manual;
      m_Rapid.HoldToRun = HoldToRunCommand.Cancel;
      m_Pendant.Application.PressKey(enumKeys.KEY_ENTER);
      // In Manual mode, holding the key moves HoldToRun from Prepare to Ok, and each state is
      // awaited in turn.
      Pendant.Pump(delegate { return m_Rapid.HoldToRun == HoldToRunCommand.Prepare; });
      Pendant.Pump(delegate { return m_Rapid.HoldToRun == HoldToRunCommand.Ok; });

      m_Pendant.Application.ReleaseKey(enumKeys.KEY_ENTER);
      Pendant.Pump(delegate { return m_Rapid.HoldToRun == HoldToRunCommand.Cancel; });
      // The pause checks that Cancel is not overwritten by a late Prepare or Ok after the release.
      Thread.Sleep(800);
      Assert.Equal(HoldToRunCommand.Cancel, m_Rapid.HoldToRun);
    }

    [Fact]
    public void MissingProgramPointerAsksAndOkResetsItAndStarts()
    {
      new KeyboardTests("<Controller><Task name='T_ROB1' motion='true' mainModule='Main'/></Controller>").StartAsksForProgramPointer();
    }

    private void StartAsksForProgramPointer()
    {
      Key(enumKeys.KEY_ENTER);
      // The popup appears asynchronously, so the test pumps until one is active.
      Pendant.Pump(delegate { return m_Pendant.Screen.TpuGetActivePopupWindow() != null; });
      TpuPopupMessage popup = Assert.IsType<TpuPopupMessage>(m_Pendant.Screen.TpuGetActivePopupWindow());
      Assert.Contains(popup.Controls.OfType<TpuLabel>(), delegate(TpuLabel label) { return label.Text.Contains("no program pointer"); });

      // A click raises the button's OnEnter, which sets Result and finishes the popup. The pointer
      // is then expected to be reset to the main module before Start, and mastership to be
      // released afterwards.
      Pendant.Click(popup.Controls["OK"]);
      Pendant.Pump(delegate { return m_Rapid.LastCommand == "Start"; });
      Assert.Equal("Main", m_Rapid.DefaultTask.ProgramPointer.Module);
      Pendant.Pump(delegate { return !m_Rapid.IsMaster; });
    }
  }
}
