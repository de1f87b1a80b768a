using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  /// <summary>
  /// Each test's pendant: a new disk for the stand-in controller, the process-wide controller reset
  /// so that the next GetController connects to it, and the stand-in host with a robot screen.
  /// </summary>
  internal class Pendant
  {
    internal const string Xml =
      "<Controller defaultUser='operator' speedRatio='25'>" +
      "<Task name='T_ROB1' motion='true' mainModule='Main' programPointer='Main'/>" +
      "<Signal name='diKey'/><Signal name='doLamp'/><Signal name='doRapidError'/>" +
      "<MechanicalUnit name='ROB_1' task='T_ROB1'/>" +
      "<User name='operator'><Grant name='Edit'/></User>" +
      "<User name='admin'><Grant name='Edit'/><Grant name='Paint'/></User>" +
      "<ApplicationGrant name='Paint' description='Paint process'/>" +
      "</Controller>";

    internal readonly string Disk = Path.Combine(Path.GetTempPath(), "pendant-" + Guid.NewGuid().ToString("N"));
    internal readonly TpuApplication Application = new TpuApplication();
    internal readonly TpuWindowBaseRobot Screen = new TpuWindowBaseRobot();

    internal Pendant(string xml = Xml)
    {
      Directory.CreateDirectory(Disk);
      if (xml != null)
      {
        File.WriteAllText(Path.Combine(Disk, "controller.xml"), xml);
      }
      Environment.SetEnvironmentVariable("CONTROLLER_DISK", Disk);
      DRAVEVIO.Robotics.Paint.TPU.Controller.SetController(null);
      Screen.Initialize(Application, null);
      Application.ActiveScreen = Screen;
      Application.Show();
    }

    internal DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller Controller
    {
      get { return DRAVEVIO.Robotics.Paint.TPU.Controller.GetController(); }
    }

    internal void WriteFile(string path, string text)
    {
      Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Disk, path)));
      File.WriteAllText(Path.Combine(Disk, path), text);
    }

    /// <summary>Runs the GUI thread's messages until the condition holds, five seconds at most.</summary>
    internal static void Pump(Func<bool> until)
    {
      Stopwatch watch = Stopwatch.StartNew();
      while (!until() && watch.ElapsedMilliseconds < 5000)
      {
        System.Windows.Forms.Application.DoEvents();
        Thread.Sleep(10);
      }
      Assert.True(until());
    }

    /// <summary>What Windows Forms does when the user clicks the control.</summary>
    internal static void Click(Control control)
    {
      Invoke(control, "OnClick", EventArgs.Empty);
    }

    /// <summary>What Windows Forms does when the user presses a key on the focused control.</summary>
    internal static void Press(Control control, Keys key)
    {
      Invoke(control, "OnKeyDown", new KeyEventArgs(key));
    }

    private static void Invoke(Control control, string method, EventArgs e)
    {
      control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null).Invoke(control, new object[] { e });
    }
  }
}
