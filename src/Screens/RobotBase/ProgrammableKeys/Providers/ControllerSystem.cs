using System;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;

using System.Xml;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.ProgrammableKeys.Providers
{
  /// <summary>
  /// Service that controls the controller system.
  /// </summary>
  public class ControllerSystem : IService
  {
    private ITpuApplication m_iTpuApplication;
    private SystemAction m_SystemAction;

    /// <summary>
    /// Gets type action performed by this service.
    /// </summary>
    public SystemAction SystemAction
    {
      get 
      { 
        return m_SystemAction; 
      }
    }


    #region IService Members
    /// <summary>
    /// Initialize this service.
    /// </summary>
    /// <param name="iTpuApplication">Reference to the TPU Application.</param>
    /// <param name="tpuShortcut">The shortcut that activates this service.</param>
    /// <param name="xmlElement">The XML element that contains the configuration.</param>
    /// <returns>True if initialization was OK; otherwise false.</returns>
    public bool Initialize(ITpuApplication iTpuApplication, TpuShortcut tpuShortcut, XmlElement xmlElement)
    {
      m_iTpuApplication = iTpuApplication;

      if(xmlElement.HasAttribute("Action"))
      {
        // Parsing ignores case. An unknown name throws out of Initialize, and LoadConfiguration
        // logs it and drops the key.
        m_SystemAction = (SystemAction) Enum.Parse(typeof(SystemAction), xmlElement.GetAttribute("Action"), true);

        if(!xmlElement.HasAttribute("Text"))
        {
          // The default label comes from the resource "Service.<action>", for example
          // "Service.ResetPP".
          tpuShortcut.Text = this.GetString("Service." + m_SystemAction);
        }
      }
      else
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Invoked when a key is pressed.
    /// </summary>
    public void OnKeyDown()
    {
      try
      {
        // 0x00048000 is the return code this method counts as success. It stays the result unless
        // a task returns something else.
        uint result = 0x00048000;
        uint current;

        switch(m_SystemAction)
        {
          case SystemAction.ResetPP:
            foreach(Task task in Controller.GetController().Rapid.Tasks)
            {
              // Only motion tasks have their program pointer reset. When several fail, the code
              // from the last failing task is shown.
              if(task.Motion)
              {
                if((current = task.ResetProgramPointer()) != 0x00048000)
                {
                  result = current;
                }
              }
            }
            if(result == 0x00048000)
            {
              m_iTpuApplication.TpuShowMessage(this.GetString("Service.ResetPP.Succeeded"), enumIndicatorType.Information);
            }
            else
            {
              m_iTpuApplication.TpuShowMessage(TpuWindowBaseRobot.FormatRobReturnCode(result), enumIndicatorType.Error);
            }
            break;
          case SystemAction.FullSpeed:
            // The message shows the speed ratio read back from the controller after setting it to
            // 100.
            Controller.GetController().SpeedRatio = 100;
            m_iTpuApplication.TpuShowMessage(string.Format(this.GetString("Service.FullSpeed.Succeeded"), Controller.GetController().SpeedRatio), enumIndicatorType.Information);
            break;
        }
      }
      catch(Exception ex)
      {
        // Exceptions are only logged; no message is shown on the pendant.
        Log.Exception(ex);
      }
    }

    /// <summary>
    /// Invoked when a key is released.
    /// </summary>
    public void OnKeyUp()
    {
    }

    private string GetString(string id)
    {
      return ResourceManager.Instance.LoadResources(typeof(ControllerSystem)).GetString(id);
    }
    #endregion
  }
}
