/*
 * Collects syntax-check output and the error signal state into one text that ErrorDetails formats
 * later. The signal is looked up once at construction; if that lookup throws, the exception is
 * logged and the signal test is skipped in Check. Check takes RAPID mastership only when it does
 * not already hold it, and gives it back in finally, so an exception while linking or checking
 * still releases it.
 */
using System;
using System.Text;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
  /// <summary>
  /// Checks all RAPID tasks for syntax errors and for a raised RAPID error signal.
  /// </summary>
  public class DiagnosisSyntaxErrors : ITpuTpuWndDiagnosisEntry
  {
    const string _ioRapidError = "doRapidError";
    string m_strText;
    IOSignal m_ioRapidError;

    void InitializeSignals()
    {
      try
      {
        m_ioRapidError = TpuWindowBaseRobot.GetController().IOSystem.GetSignal(_ioRapidError);
      }
      catch(Exception ex)
      {
        Log.Exception(ex);
      }
    }

    public DiagnosisSyntaxErrors()
    {
      m_strText = String.Empty;
      InitializeSignals();
    }

    private string GetString(string id)
    {
      return ResourceManager.Instance.LoadResources(this).GetString(id);
    }

    bool ITpuTpuWndDiagnosisEntry.Check()
    {
      bool result = true;

      DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller = TpuWindowBaseRobot.GetController();
      // Remembers whether mastership is taken here, so that only mastership this call requested
      // gets released.
      bool releaseMaster = !controller.Rapid.IsMaster;
      try
      {
        if(releaseMaster)
        {
          controller.Rapid.RequestMaster();
        }

        m_strText = String.Empty;
        StringBuilder message = new StringBuilder();

        result = true;
        foreach(Task task in TpuWindowBaseRobot.GetController().Rapid.Tasks)
        {
          // Each task is linked before its syntax check. Every error found adds one line ending in
          // CRLF and makes the result false.
          task.Link();

          foreach(SyntaxError se in task.CheckSyntax())
          {
            message.Append(se.ToString()).Append("\r\n");
            result = false;
          }
        }

        if(m_ioRapidError != null)
        {
          if(m_ioRapidError.Value.Equals(1))
          {
            message.Append(GetString("Diagnosis.Message.RAPIDError"));
            result = false;
          }
        }    
        
        // Stored only on normal completion; if an exception escapes, m_strText keeps the empty
        // value set above.
        m_strText = message.ToString();
      }
      finally
      {
        if(releaseMaster)
        {
          controller.Rapid.ReleaseMaster();
        }
      }

      return result;
    }

    string ITpuTpuWndDiagnosisEntry.CheckText
    {
      get
      {
        return GetString("Diagnosis.SyntaxError");
      }
    }

    string ITpuTpuWndDiagnosisEntry.ErrorDetails
    {
      get
      {
        return string.Format(GetString("Diagnosis.Message.SyntaxError"), m_strText);
      }
    }
  }
}
