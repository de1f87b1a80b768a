using System;
using System.Xml;
using System.Reflection;
using System.IO;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.ProgrammableKeys
{
  /// <summary>
  /// Represents a programable key.
  /// </summary>
  public class Key
  {
    private IService m_Service;

    /// <summary>
    /// The XML element is not used here; only the service is kept.
    /// </summary>
    internal Key(XmlElement xmlElement, IService service)
    {
      m_Service = service;
    }

    /// <summary>
    /// Invoked when a key is pressed.
    /// </summary>
    public void OnKeyDown()
    {
      if(m_Service != null)
      {
        m_Service.OnKeyDown();
      }
    }


    /// <summary>
    /// Invoked when a key is released.
    /// </summary>
    public void OnKeyUp()
    {
      if(m_Service != null)
      {
        m_Service.OnKeyUp();
      }
    }
  }

  /// <summary>
  /// Class that implements the functionality for the programable keys.
  /// The class is singelton since only one instance is required for all virtual controllers.
  /// </summary>
  internal sealed class ProgrammableKeys
  {
    /// <summary>
    /// Created lazily on first access to Instance.
    /// </summary>
    private static ProgrammableKeys m_Instance;
    private Key[] m_Keys;

    /// <summary>
    /// Gets a instance of this class
    /// </summary>
    public static ProgrammableKeys Instance
    {
      get
      {
        if(m_Instance == null)
        {
          m_Instance = new ProgrammableKeys();
        }

        return m_Instance;
      }
    }

    private ProgrammableKeys()
    {
      m_Keys = null;
    }
    /// <summary>
    /// Load the configuration file that describes the programmable keys.
    /// </summary>
    /// <param name="controller">The controller is used to get conenction configuration from the virtual controller.</param>
    public void LoadConfiguration(ITpuApplication iTpuApplication, DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller, TpuShortcutMenu menu)
    {
      Log.Msg(Log.Severity.Informational, this.GetType().ToString() + "::LoadConfiguration(...)");

      // The path is translated by the controller, and the file is read through its file services
      // rather than the local disk.
      string path = controller.TranslatePath(@"%HOME%/PxTPU.Config.xml");

      Stream stream = null;

      if(controller.FileServices.FileExists(path))
      {
        stream = controller.FileServices.Get(path);
      }

      // The menu is reset before the null check, so a missing file still clears earlier shortcuts.
      menu.Reset();

      if(stream == null)
      {
        return;
      }


      XmlDocument xmlDoc = new XmlDocument();
      // With no resolver, external DTDs and entities referenced by the file are not fetched.
      xmlDoc.XmlResolver = null;

      using(stream)
      {
        if(stream == null)
        {
          return;
        }

        xmlDoc.Load(stream);
        stream.Close();
      }

      XmlNodeList xmlServiceNodes = xmlDoc.SelectNodes("/Configuration/ProgrammableKeys/Key");

      if(xmlServiceNodes == null)
      {
        return;
      }

      // Sized for every Key node. Since i only advances when a service initializes, working keys
      // fill the array from index 0 in file order.
      m_Keys = new Key[xmlServiceNodes.Count];

      int i = 0;
      foreach(XmlElement xmlElement in xmlServiceNodes)
      {
        // Entries without both Service and Assembly are skipped without a log line.
        if(!xmlElement.HasAttribute("Service") || !xmlElement.HasAttribute("Assembly"))
        {
          continue;
        }

        Log.Msg(Log.Severity.Informational, this.GetType().ToString() + "::LoadConfiguration(...): Found Service='" + xmlElement.GetAttribute("Service") + "' Assembly='" + xmlElement.GetAttribute("Assembly") + "'");
        
        IService service = null;
        try
        {
          Assembly assembly = System.Reflection.Assembly.LoadFrom(xmlElement.GetAttribute("Assembly"));

          // Service is a full type name in that assembly. A missing type, or one not implementing
          // IService, gives null and the entry is skipped.
          service = assembly.CreateInstance(xmlElement.GetAttribute("Service")) as IService;
        }
        catch(Exception ex)
        {
          Log.Exception(ex);
        }
        if(service != null)
        {
          Key key = new Key(xmlElement, service);

          // Shortcut ids follow i. With three entries where the second fails, the other two become
          // P1 and P2.
          TpuShortcut tpuShortcut = new TpuShortcut("P" + (i + 1).ToString(), "ProgrammableKeys.P" + (i + 1).ToString(), service);
          if(service != null)
          {
            if(xmlElement.HasAttribute("Text"))
            {
              tpuShortcut.Text = xmlElement.GetAttribute("Text");
            }
            try
            {
              // A false result or an exception drops the entry, and neither the key nor the
              // shortcut is added.
              if(service.Initialize(iTpuApplication, tpuShortcut, xmlElement))
              {
                m_Keys[i++] = key;
                menu.AddSubItem(tpuShortcut);
              }
              else
              {
                Log.Msg(Log.Severity.Warning, this.GetType().ToString() + "::LoadConfiguration(...): Initialization of  Service='" + xmlElement.GetAttribute("Service") + "' Assembly='" + xmlElement.GetAttribute("Assembly") + "' failed.");
              }
            }
            catch(Exception ex)
            {
              Log.Exception(ex);
            }
          }
        }
      }
    }

    /// <summary>
    /// Invoked when a key is pressed.
    /// </summary>
    /// <param name="key">Number of the key.</param>
    public void OnKeyDown(int key)
    {
      try
      {
        // key is a zero-based index into the loaded keys. An index at or past the length is logged
        // as a warning, and exceptions from the service are logged, not rethrown.
        if(key < m_Keys.Length)
        {
          m_Keys[key].OnKeyDown();
        }
        else
        {
          Log.Msg(Log.Severity.Warning, this.GetType().ToString() + "::OnKeyDown(key=" + key + "): key is not a valid index");
        }
      }
      catch(Exception ex)
      {
        Log.Exception(ex);
      }
    }


    /// <summary>
    /// Invoked when a key is released.
    /// </summary>
    /// <param name="key">Number of th key.</param>
    public void OnKeyUp(int key)
    {
      try
      {
        if(key < m_Keys.Length)
        {
          m_Keys[key].OnKeyUp();
        }
        else
        {
          Log.Msg(Log.Severity.Warning, this.GetType().ToString() + "::OnKeyUp(key=" + key + "): key is not a valid index");
        }
      }
      catch(Exception ex)
      {
        Log.Exception(ex);
      }
    }
  }
}
