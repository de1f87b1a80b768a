using System;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.Logging;

using System.Xml;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.ProgrammableKeys.Providers
{
  /// <summary>
  /// Provides key pressing for corresponding I/O Input signal.
  /// </summary>
  public class Input : IService
  {
    private ITpuApplication m_iTpuApplication;
    private IOSignal m_Signal;
    private bool m_AllowInAuto;
    private TpuShortcut m_Shortcut;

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

      if(!xmlElement.HasAttribute("Signal"))
      {
        Log.Msg(Log.Severity.Error, this.GetType().ToString() + "::Initialize(...): Missing 'Signal' attiribute");
        return false;
      }
      else
      {
        // If GetSignal throws, the exception leaves Initialize and LoadConfiguration logs it and
        // drops the key.
        m_Signal = TpuWindowBaseRobot.GetController().IOSystem.GetSignal(xmlElement.GetAttribute("Signal"));
        if(m_Signal == null)
        {
          Log.Msg(Log.Severity.Error, this.GetType().ToString() + "::Initialize(...): Signal '" + xmlElement.GetAttribute("Signal") + "' not found");
          return false;
        }
      }

      if(!xmlElement.HasAttribute("Text"))
      {
        // Without a Text attribute, the label is the signal name.
        tpuShortcut.Text = xmlElement.GetAttribute("Signal");
      }

      // AllowInAuto defaults to true. Boolean.Parse accepts only "true" or "false", in any case,
      // and throws otherwise.
      m_AllowInAuto = true;
      if(xmlElement.HasAttribute("AllowInAuto"))
      {
        m_AllowInAuto = Boolean.Parse(xmlElement.GetAttribute("AllowInAuto"));
      }

      m_Shortcut = tpuShortcut;
      m_Signal.ValueChanged += new Handler<IOSignal,double>(m_Signal_ValueChanged);

      return true;
    }

    void m_Signal_ValueChanged(IOSignal sender, double value)
    {
      // The key is shown selected while the signal is nonzero, whatever set it.
      m_Shortcut.Selected = (value != 0);
    }

    /// <summary>
    /// Invoked when the key is pressed.
    /// </summary>
    public void OnKeyDown()
    {
      try
      {
        // When blocked in Auto, both press and release are ignored, so the signal keeps its value.
        if(!m_AllowInAuto && TpuWindowBaseRobot.GetController().Mode == ControllerMode.Auto)
        {
          return;
        }

        // The input is held at 1 only while the key is down; OnKeyUp writes 0.
        m_Signal.Value = 1;
      }
      catch(Exception ex)
      {
        Log.Exception(ex);
      }
    }
    

    /// <summary>
    /// Invoked when the key is released.
    /// </summary>
    public void OnKeyUp()
    {
      try
      {
        if(!m_AllowInAuto && TpuWindowBaseRobot.GetController().Mode == ControllerMode.Auto)
        {
          return;
        }

        m_Signal.Value = 0;
      }
      catch(Exception ex)
      {
        Log.Exception(ex);
      }
    }
  }
}
