// Stand-in for the robot controller's client library: a controller simulated in-process, whose disk is
// a local folder and whose contents come from the file controller.xml on it. It never opens a
// network connection, whatever host it is given.
using System;
using System.IO;
using System.Threading;
using System.Xml;
using DRAVEVIO.Robotics.Paint.IO.FileServices;
using DRAVEVIO.Robotics.Paint.IO.FileServices.Local;

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5
{
  [Flags]
  public enum ControllerMode { Off = 0, Auto = 1, Manual = 2 }

  [Flags]
  public enum ControllerState { Off = 0, PowerFail = 1, MotorsOn = 2 }

  [Flags]
  public enum Privileges { None = 0, Rapid = 1, Configuration = 2 }

  public enum StorageType { PC, Network, HardDrive, Ram }

  public class AutoConditionRequest
  {
  }

  /// <summary>A remote client's request for write access, or its state.</summary>
  public class RemoteRequest
  {
    public int UserID { get; set; }
    public Privileges Privileges { get; set; }
    public string Application { get; set; }
    public string User { get; set; }
    public string Location { get; set; }

    /// <summary>The controller's record of the answer: true granted, false denied, null none.</summary>
    public bool? Granted { get; internal set; }
  }

  public class StorageDevice
  {
    public StorageDevice(string name, StorageType type)
    {
      Name = name;
      Type = type;
    }

    public string Name { get; private set; }
    public StorageType Type { get; private set; }
  }

  /// <summary>Write access to a domain of the controller; requests are counted.</summary>
  public class Mastership
  {
    private int m_Count;

    public bool IsMaster
    {
      get { return m_Count > 0; }
    }

    public bool RequestMaster()
    {
      Interlocked.Increment(ref m_Count);
      return true;
    }

    public bool RequestMaster(out uint code)
    {
      code = Controller.Ok;
      return RequestMaster();
    }

    public void ReleaseMaster()
    {
      if (Interlocked.Decrement(ref m_Count) < 0)
      {
        Interlocked.Exchange(ref m_Count, 0);
      }
    }
  }

  public class Configuration : Mastership
  {
  }

  public static class Controllers
  {
    /// <summary>Makes a simulated controller on the disk named by CONTROLLER_DISK (default ./controller).</summary>
    public static Controller GetController(string host)
    {
      return new Controller(Environment.GetEnvironmentVariable("CONTROLLER_DISK") ?? Path.Combine(Environment.CurrentDirectory, "controller"));
    }
  }

  public class Controller
  {
    internal const uint Ok = 0x48000;
    private ControllerMode m_Mode;
    private ControllerState m_State;

    internal Controller(string disk)
    {
      FileServices = new LocalFileServices(disk);
      Configuration = new Configuration();
    }

    public event Handler<Controller, ControllerMode, AutoConditionRequest[]> ModeChanged;
    public event Handler<Controller, ControllerState> StateChanged;
    public event Handler<Controller, Transport.CommunicationTimedOutException> CommunicationTimedOut;
    public event Handler<Controller, RemoteRequest> OnRemoteRequest;
    public event Handler<Controller, RemoteRequest> OnRemoteState;

    public bool Connected { get; private set; }
    public FileServices FileServices { get; private set; }
    public Configuration Configuration { get; private set; }
    public Rapid.Rapid Rapid { get; private set; }
    public IOSystem.IOSystem IOSystem { get; private set; }
    public Motion.Motion Motion { get; private set; }
    public UAS.UAS UAS { get; private set; }
    public int SpeedRatio { get; set; }

    /// <summary>Reads what the controller holds from controller.xml on its disk.</summary>
    public bool Connect()
    {
      XmlElement root = Transport.RC.ControllerFile.Load(FileServices);
      m_Mode = (ControllerMode)Enum.Parse(typeof(ControllerMode), Attribute(root, "mode", "Auto"));
      m_State = (ControllerState)Enum.Parse(typeof(ControllerState), Attribute(root, "state", "MotorsOn"));
      SpeedRatio = int.Parse(Attribute(root, "speedRatio", "100"));
      Rapid = new Rapid.Rapid(root);
      IOSystem = new IOSystem.IOSystem(root);
      Motion = new Motion.Motion(root);
      UAS = new UAS.UAS(this, root);
      Connected = true;
      return true;
    }

    internal static string Attribute(XmlElement element, string name, string otherwise)
    {
      return element.HasAttribute(name) ? element.GetAttribute(name) : otherwise;
    }

    public ControllerMode Mode
    {
      get { return m_Mode; }
      set
      {
        m_Mode = value;
        if (ModeChanged != null)
        {
          ModeChanged(this, value, new AutoConditionRequest[0]);
        }
      }
    }

    public ControllerState State
    {
      get { return m_State; }
      set
      {
        m_State = value;
        if (StateChanged != null)
        {
          StateChanged(this, value);
        }
      }
    }

    public string TranslatePath(string path)
    {
      return path.Replace("%HOME%", "/HOME").Replace("%SYSTEM%", "/SYSTEM");
    }

    public void LoginDefaultUserAsLocal()
    {
      UAS.Login(UAS.DefaultUser);
    }

    /// <summary>The controller reports that its communication timed out.</summary>
    public void RaiseCommunicationTimedOut()
    {
      if (CommunicationTimedOut != null)
      {
        CommunicationTimedOut(this, new Transport.CommunicationTimedOutException());
      }
    }

    /// <summary>A remote client asks for write access (or withdraws with Privileges.None).</summary>
    public void RaiseRemoteRequest(RemoteRequest request)
    {
      if (OnRemoteRequest != null)
      {
        OnRemoteRequest(this, request);
      }
    }

    /// <summary>The remote client state changes; UserID 0 means no remote client holds write access.</summary>
    public void RaiseRemoteState(RemoteRequest state)
    {
      if (OnRemoteState != null)
      {
        OnRemoteState(this, state);
      }
    }

    public uint GrantRequest(RemoteRequest request)
    {
      request.Granted = true;
      return Ok;
    }

    public uint DenyRequest(RemoteRequest request)
    {
      request.Granted = false;
      return Ok;
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport
{
  public class CommunicationTimedOutException : Exception
  {
    public CommunicationTimedOutException() : base("Communication timed out")
    {
    }
  }

  /// <summary>Commands from the controller's event service.</summary>
  public class FpCommand
  {
    private static readonly FpCommand m_Instance = new FpCommand();

    public static FpCommand Instance
    {
      get { return m_Instance; }
    }

    public event Handler<string> OnFpCommand;

    /// <summary>The event service delivers a command; it arrives on a worker thread.</summary>
    public void Deliver(string command)
    {
      ThreadPool.QueueUserWorkItem(delegate
      {
        Handler<string> handler = OnFpCommand;
        if (handler != null)
        {
          handler(command);
        }
      });
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport.RC
{
  /// <summary>The simulated controller's side of the connection: its contents file.</summary>
  internal static class ControllerFile
  {
    internal static XmlElement Load(FileServices fileServices)
    {
      XmlDocument document = new XmlDocument();
      document.XmlResolver = null;
      using (Stream stream = fileServices.Get("controller.xml"))
      {
        document.Load(stream);
      }
      return document.DocumentElement;
    }
  }
}
