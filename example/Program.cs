/*
 * Builds the pendant application and prepares it before its window opens. The controller
 * initializer runs on the application's startup object, then three plug-ins and an initialized
 * keyboard hook-up are registered and a screen is chosen. Three diagnosis entries are checked in
 * order, and each result is printed to the console before the message loop starts.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

/// <summary>
/// Does the pendant application's part with the stand-in host: connects, adds the plug-ins, shows the
/// screen, runs the diagnosis entries and then the form until it is closed.
/// </summary>
static class Program
{
  [STAThread]
  static void Main()
  {
    TpuApplication application = new TpuApplication();
    ITpuInizializer initializer = new DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.Initializers.Controller();
    application.TpuStartup.Trace(initializer.Description);
    initializer.Initialize(application.TpuStartup);

    application.AddPlugIn(new ControllerMasterRequestHandler());
    application.AddPlugIn(new TpuMenuUasHookUp());
    application.AddPlugIn(new TpuFpCommand());
    TpuKeyboardHookUp keyboardHookUp = new TpuKeyboardHookUp();
    keyboardHookUp.Initialize(application, null);
    application.AddKeyboardHookUp(keyboardHookUp);

    TpuWindowBase screen = new TpuWndUserScreens();
    // If the user-screen window's initialization returns false, the robot base window takes its
    // place.
    if (!screen.Initialize(application, null))
    {
      screen = new TpuWindowBaseRobot();
      screen.Initialize(application, null);
    }
    application.ActiveScreen = screen;

    foreach (ITpuTpuWndDiagnosisEntry entry in new ITpuTpuWndDiagnosisEntry[] { new DiagnosisSystemFailure(), new DiagnosisMechanicalUnit(), new DiagnosisSyntaxErrors() })
    {
      bool passed = entry.Check();
      Console.WriteLine("{0}: {1}", entry.CheckText, passed ? "passed" : "failed");
      // A failed check prints its details, and the remaining checks still run.
      if (!passed)
      {
        Console.WriteLine(entry.ErrorDetails);
      }
    }

    // Blocks until the application form closes, so all setup above has to happen first.
    Application.Run(application);
  }
}
