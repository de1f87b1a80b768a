/*
 * Diagnoses the controller's mechanical units. Check asks the controller for its units, records
 * whether any are defined, and collects the units whose status marks a problem. ErrorDetails later
 * turns that recorded state into per-unit messages taken from the resources. Both members share
 * the failed list and the no-unit flag, so ErrorDetails reflects only the most recent Check.
 * Before any Check runs, the flag starts true and the no-unit text is shown.
 */
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
  public class DiagnosisMechanicalUnit : ITpuTpuWndDiagnosisEntry
  {
    private string GetString(string id)
    {
      return ResourceManager.Instance.LoadResources(this).GetString(id);
    }

    List<MechanicalUnit> _failedMechanicalUnits = new List<MechanicalUnit>();
    bool _noMechanicalUnitDefined = true;

    #region ITpuTpuWndDiagnosisEntry Members

    bool ITpuTpuWndDiagnosisEntry.Check()
    {
      // Cleared first so that units which failed in an earlier run do not linger. With no units
      // the list stays empty, but the flag makes the result false.
      _failedMechanicalUnits.Clear();
      IList<MechanicalUnit> units = TpuWindowBaseRobot.GetController().Motion.MechanicalUnits;
      if(units.Count == 0)
      {
        _noMechanicalUnitDefined = true;
        return false;
      }
      _noMechanicalUnitDefined = false;
      foreach(MechanicalUnit mecUnit in units)
      {
        // Unknown, NoRevData, NotCalibrated, NoMotorUnitIdString, NoSerialNumberMotorUnit and
        // MotorUnitIdMismatch count as failures, while Ok, UnActivated and InternalDataError pass.
        // For example, one NotCalibrated unit among three Ok units makes Check return false.
        switch(mecUnit.Status)
        {
          case RobMechUnitStatus.Unknown:
          case RobMechUnitStatus.NoRevData:
          case RobMechUnitStatus.NotCalibrated:
          case RobMechUnitStatus.NoMotorUnitIdString:
          case RobMechUnitStatus.NoSerialNumberMotorUnit:
          case RobMechUnitStatus.MotorUnitIdMismatch:
            _failedMechanicalUnits.Add(mecUnit);
            break;          
          case RobMechUnitStatus.Ok:
            break;
          case RobMechUnitStatus.UnActivated:
            break;
          case RobMechUnitStatus.InternalDataError:
            break;
        }
      }
      return (_failedMechanicalUnits.Count == 0);
    }

    string ITpuTpuWndDiagnosisEntry.CheckText
    {
      get
      {
        return GetString("CheckingMechanicalUnits");
      }
    }

    string ITpuTpuWndDiagnosisEntry.ErrorDetails
    {
      get
      {
        StringBuilder sb = new StringBuilder();

        // Returns before the loop, so the no-unit text is never mixed with per-unit lines.
        if(_noMechanicalUnitDefined)
        {
          return GetString("NoMechanicalUnitDefinedText");
        }

        foreach(MechanicalUnit mecUnit in _failedMechanicalUnits)
        { 
          // Only NotCalibrated, NoSerialNumberMotorUnit and MotorUnitIdMismatch append a line; the
          // other collected statuses add no text.
          switch(mecUnit.Status)
          {
            case RobMechUnitStatus.Unknown:
              break;
            case RobMechUnitStatus.NoRevData:
              break;
            case RobMechUnitStatus.NotCalibrated:
              sb.AppendLine(string.Format(GetString("UnitsNotCalibrated"), mecUnit.Name));
              break;
            case RobMechUnitStatus.NoMotorUnitIdString:
              break;
            case RobMechUnitStatus.NoSerialNumberMotorUnit:
            case RobMechUnitStatus.MotorUnitIdMismatch:
              sb.AppendLine(string.Format(GetString("UnitsMissingCounter"), mecUnit.Name));  
              break;
            case RobMechUnitStatus.Ok:
              break;
            case RobMechUnitStatus.UnActivated:
              break;
            case RobMechUnitStatus.InternalDataError:
              break;           
          }
        }

        return sb.ToString();
      }
    }

    #endregion
  }
}
