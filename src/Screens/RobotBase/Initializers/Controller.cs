using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport;
using DRAVEVIO.Robotics.Paint.TPU;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.Initializers
{
  /// <summary>
  /// Task to connect to the IRC5 controller and the RobAPI interface
  /// </summary>
  public class Controller : ITpuInizializer
  {
    private ITpuApplication m_iTpuApplication;
    /// <summary>
    /// Gets a description of this initialization task.
    /// </summary>
    string ITpuInizializer.Description
    {
      get
      {
        return "Connecting RobAPI server";
      }
    }

    /// <summary>
    /// Initialize the singelton of the IRC5 controller.
    /// </summary>
    /// <param name="startup">The startup manager to trace messages on.</param>
    bool ITpuInizializer.Initialize(ITpuStartup startup)
    {
      // Stored before subscribing, because the timeout handler shows its message through this
      // application.
      m_iTpuApplication = startup.TpuApplication;
      // Connect to the local controller.
      DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller = TPU.Controller.GetController(delegate(string logText) 
      { 
        startup.Trace(logText);
      });
      controller.CommunicationTimedOut += new Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, CommunicationTimedOutException>(controller_CommunicationTimedOut);
      return true;
    }

    void controller_CommunicationTimedOut(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller sender, CommunicationTimedOutException value)
    {
      // This text is fixed English and does not come from the resources.
      m_iTpuApplication.TpuShowMessage("Communication timed out", enumIndicatorType.Error);
    }
     

  }
}
