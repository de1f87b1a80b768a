/*
 * Tests that TpuWndUserScreens loads screens and plug-ins from an assembly in the controller's
 * SYSTEM/tps/PxTPU folder. Types marked TpuScreen become its windows, and types marked TpuPlugin
 * are added to the application. The two empty types below are the ones it must find.
 */
using System;
using System.IO;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Attributes;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using Xunit;

namespace Tests
{
  [TpuScreen]
  public class UserScreen : TpuWindowBase
  {
  }

  [TpuPlugin]
  public class UserPlugIn : ITpuPlugIn
  {
    public void Initialize(ITpuApplication iTpuApplication)
    {
    }
  }

  public class UserScreensTests
  {
    [Fact]
    public void ScreensAndPlugInsComeFromTheControllersFolder()
    {
      Pendant pendant = new Pendant();
      // Without that folder, Initialize returns false.
      Assert.False(new TpuWndUserScreens().Initialize(pendant.Application, null));

      Directory.CreateDirectory(Path.Combine(pendant.Disk, "SYSTEM", "tps", "PxTPU"));
      // The test assembly itself is copied as UserScreens.dll, so the copy carries UserScreen and
      // UserPlugIn.
      File.Copy(typeof(UserScreen).Assembly.Location, Path.Combine(pendant.Disk, "SYSTEM", "tps", "PxTPU", "UserScreens.dll"));
      string local = Path.Combine(pendant.Disk, "local");
      Directory.CreateDirectory(local);
      string currentDirectory = Environment.CurrentDirectory;
      // The current directory is moved to a folder on the disk, where the assembly turns up as
      // UserScreens.dll, and the finally restores it for later tests.
      Environment.CurrentDirectory = local;
      try
      {
        TpuWndUserScreens menu = new TpuWndUserScreens();
        Assert.True(menu.Initialize(pendant.Application, null));
        // Full names are compared rather than types, because the window and plug-in come from the
        // copied assembly.
        Assert.Equal(typeof(UserScreen).FullName, Assert.Single(menu.Windows).GetType().FullName);
        Assert.Equal(typeof(UserPlugIn).FullName, Assert.Single(pendant.Application.PlugIns).GetType().FullName);
        Assert.True(File.Exists(Path.Combine(local, "UserScreens.dll")));
      }
      finally
      {
        Environment.CurrentDirectory = currentDirectory;
      }
    }
  }
}
