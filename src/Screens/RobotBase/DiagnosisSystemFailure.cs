/*
 * Reports a system failure diagnosis: Check passes for any controller state other than PowerFail,
 * and the two text properties return fixed resource strings for the entry title and its message.
 */
using System.Text;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
  public class DiagnosisSystemFailure : ITpuTpuWndDiagnosisEntry
  {
    private string GetString(string id)
    {
      return ResourceManager.Instance.LoadResources(this).GetString(id);
    }

    bool ITpuTpuWndDiagnosisEntry.Check()
    {
      return (TpuWindowBaseRobot.GetController().State != ControllerState.PowerFail);
    }

    string ITpuTpuWndDiagnosisEntry.CheckText
    {
      get
      {
        return GetString("SystemFailure");
      }
    }

    string ITpuTpuWndDiagnosisEntry.ErrorDetails
    {
      get
      {
        return GetString("SystemFailure_Message");
      }
    }
  }
}
