/*
 * Tests the programmable keys of the quick menu. Each test writes a key configuration to the
 * pendant's disk, adds a keyboard hook-up to the application and presses the quick-menu key. It
 * then drives the resulting shortcut menu and checks the controller's signals, program pointer,
 * speed and messages. The Pendant is built once per test instance, so each test gets its own disk
 * and a freshly reset controller. That controller is in manual mode and has the three signals the
 * keys use.
 */
using System.Linq;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.ProgrammableKeys.Providers;
using Xunit;

namespace Tests
{
  public class ProgrammableKeysTests
  {
    private readonly Pendant m_Pendant = new Pendant(
      "<Controller mode='Manual' speedRatio='25'><Task name='T_ROB1' motion='true' mainModule='Main'/>" +
      "<Signal name='diKey'/><Signal name='doLamp'/><Signal name='doFan'/></Controller>");
    private readonly TpuKeyboardHookUp m_HookUp = new TpuKeyboardHookUp();

    /// <summary>
    /// Builds one Key element per argument. Each argument closes the Service attribute itself and
    /// adds its own attributes, so "Input' Signal='diKey'" becomes Service='...Providers.Input'
    /// Signal='diKey'. The quick key is pressed and released only after the hook-up is initialized
    /// and added to the application.
    /// </summary>
    private void Start(params string[] keys)
    {
      // All providers are loaded from the assembly that defines Input, named by its file location.
      string assembly = typeof(Input).Assembly.Location;
      m_Pendant.WriteFile("HOME/PxTPU.Config.xml", "<Configuration><ProgrammableKeys>" + string.Concat(keys.Select(delegate(string key)
      {
        return "<Key Assembly='" + assembly + "' Service='DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.ProgrammableKeys.Providers." + key + "/>";
      })) + "</ProgrammableKeys></Configuration>");
      m_HookUp.Initialize(m_Pendant.Application, null);
      m_Pendant.Application.AddKeyboardHookUp(m_HookUp);
      m_Pendant.Application.PressKey(enumKeys.KEY_MENUQUICK);
      m_Pendant.Application.ReleaseKey(enumKeys.KEY_MENUQUICK);
    }

    private TpuShortcut Shortcut(string text)
    {
      return m_Pendant.Application.ShortcutMenu.Items.First(delegate(TpuShortcut shortcut) { return shortcut.Text == text; });
    }

    private double Signal(string name)
    {
      return m_Pendant.Controller.IOSystem.GetSignal(name).Value;
    }

    [Fact]
    public void EachServiceActsOnTheController()
    {
      // Seven keys are configured but only five shortcuts are expected. The Input naming the
      // absent signal diMissing and the Output with no signal are left out of the menu, and Text
      // overrides the shown label, as with Fast.
      Start("Input' Signal='diKey' AllowInAuto='false'", "Input' Signal='diMissing'", "Output' Signal='doLamp' Action='PressRelease'",
        "Output' Signal='doFan' Action='Toggle'", "Output' Action='Set'", "ControllerSystem' Action='ResetPP'", "ControllerSystem' Action='FullSpeed' Text='Fast'");
      TpuShortcutMenu menu = m_Pendant.Application.ShortcutMenu;
      Assert.Equal(new[] { "diKey", "doLamp", "doFan", "PP to Main", "Fast" }, menu.Items.Select(delegate(TpuShortcut shortcut) { return shortcut.Text; }));
      // IDs count only the shown shortcuts, P1 to P5, so the two dropped keys leave no gap in the
      // numbering.
      Assert.Equal(new[] { "ProgrammableKeys.P1", "ProgrammableKeys.P2", "ProgrammableKeys.P3", "ProgrammableKeys.P4", "ProgrammableKeys.P5" },
        menu.Items.Select(delegate(TpuShortcut shortcut) { return shortcut.ID; }));

      // An input key is momentary: down sets the signal to 1 and selects the shortcut, and up
      // returns it to 0 and deselects it.
      menu.CommandDown(Shortcut("diKey"));
      Assert.Equal(1, Signal("diKey"));
      Assert.True(Shortcut("diKey").Selected);
      menu.CommandUp(Shortcut("diKey"));
      Assert.Equal(0, Signal("diKey"));
      Assert.False(Shortcut("diKey").Selected);

      menu.CommandDown(Shortcut("doLamp"));
      Assert.Equal(1, Signal("doLamp"));
      menu.CommandUp(Shortcut("doLamp"));
      Assert.Equal(0, Signal("doLamp"));

      // Toggle acts on the down: after the first press and release doFan stays at 1, and the next
      // down flips it back to 0.
      menu.CommandDown(Shortcut("doFan"));
      menu.CommandUp(Shortcut("doFan"));
      Assert.Equal(1, Signal("doFan"));
      menu.CommandDown(Shortcut("doFan"));
      Assert.Equal(0, Signal("doFan"));

      menu.CommandDown(Shortcut("PP to Main"));
      Assert.Equal("Main", m_Pendant.Controller.Rapid.DefaultTask.ProgramPointer.Module);
      Assert.Equal("The program pointer was set to main.", m_Pendant.Application.LastMessage);

      menu.CommandDown(Shortcut("Fast"));
      Assert.Equal(100, m_Pendant.Controller.SpeedRatio);
      Assert.Equal("The speed is set to 100 %.", m_Pendant.Application.LastMessage);

      // diKey was configured with AllowInAuto='false', so in auto mode its down leaves the signal
      // at 0.
      m_Pendant.Controller.Mode = ControllerMode.Auto;
      menu.CommandDown(Shortcut("diKey"));
      Assert.Equal(0, Signal("diKey"));
    }

    [Fact]
    public void SubscriberTakesTheQuickKeyFirst()
    {
      // The subscriber returns true for the quick key and so takes the key first, and no shortcut
      // menu is built.
      m_HookUp.OnTpuKeyDown += delegate(object sender, enumKeys key) { return key == enumKeys.KEY_MENUQUICK; };
      Start("Input' Signal='diKey'");
      Assert.Null(m_Pendant.Application.ShortcutMenu);
    }

    [Fact]
    public void WithoutConfigurationTheMenuStaysEmpty()
    {
      // No configuration file is written, so pressing the quick key leaves the menu null.
      m_HookUp.Initialize(m_Pendant.Application, null);
      m_Pendant.Application.AddKeyboardHookUp(m_HookUp);
      m_Pendant.Application.PressKey(enumKeys.KEY_MENUQUICK);
      Assert.Null(m_Pendant.Application.ShortcutMenu);
    }
  }
}
