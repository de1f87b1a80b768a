/*
 * Tests how the controller connection is set up: once through the initializer, which is run with
 * the application's start-up object, and once through GetController when the first connect fails.
 * TpuStartup.Trace writes to standard output, so the first test captures that output and compares
 * the traced lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DRAVEVIO.Robotics.Paint.TPU;
using Xunit;

namespace Tests
{
  public class ControllerTests
  {
    [Fact]
    public void InitializerConnectsOnceLogsInAndReportsTimeOuts()
    {
      Pendant pendant = new Pendant();
      StringWriter output = new StringWriter();
      TextWriter standardOutput = Console.Out;
      // Output is redirected only around Initialize and is restored in finally, so the console is
      // back to normal even if Initialize throws.
      Console.SetOut(output);
      try
      {
        Assert.True(((ITpuInizializer)new DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.Initializers.Controller()).Initialize(pendant.Application.TpuStartup));
      }
      finally
      {
        Console.SetOut(standardOutput);
      }
      // Empty entries are removed, so the comparison holds with either line ending.
      Assert.Equal(new[] { "GetController", "Connecting ...", "Controller connected." }, output.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));

      DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller = TpuWindowBaseRobot.GetController();
      Assert.True(controller.Connected);
      Assert.Equal("operator", controller.UAS.User.Name);
      List<string> trace = new List<string>();
      // A second GetController returns the same object without tracing anything, which shows the
      // connection is made once.
      Assert.Same(controller, DRAVEVIO.Robotics.Paint.TPU.Controller.GetController(trace.Add));
      Assert.Empty(trace);

      // A communication timeout on the controller is expected to show on the pendant as an error
      // message.
      controller.RaiseCommunicationTimedOut();
      Assert.Equal("Communication timed out", pendant.Application.LastMessage);
      Assert.Equal(enumIndicatorType.Error, pendant.Application.LastIndicator);
    }

    [Fact]
    public void ConnectsAnewAfterAFirstCallThatFailed()
    {
      // No controller.xml yet: Connect throws and is retried, until the host gives up on its start-up.
      Pendant pendant = new Pendant(null);
      int traced = 0;
      // GetController keeps retrying while the file is missing, so it runs on its own thread. Pump
      // waits for three traces, then Interrupt ends the thread through ThreadInterruptedException,
      // which the thread swallows.
      Thread startUp = new Thread(delegate()
      {
        try
        {
          DRAVEVIO.Robotics.Paint.TPU.Controller.GetController(delegate(string text) { Interlocked.Increment(ref traced); });
        }
        catch (ThreadInterruptedException)
        {
        }
      });
      startUp.Start();
      Pendant.Pump(delegate { return traced >= 3; });
      startUp.Interrupt();
      startUp.Join();

      // The test expects the pendant's controller to be connected, with "operator" logged in, once
      // the file exists.
      pendant.WriteFile("controller.xml", Pendant.Xml);
      Assert.True(pendant.Controller.Connected);
      Assert.Equal("operator", pendant.Controller.UAS.User.Name);
    }
  }
}
