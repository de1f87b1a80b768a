// Stand-in for the robot controller's client library: the RAPID, I/O, motion and user authorisation
// domains of the simulated controller, read from its controller.xml.
using System;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid
{
  public enum HoldToRunCommand { Prepare, Ok, Cancel }

  public class ProgramPointer
  {
    public string Module { get; internal set; }
  }

  public class SyntaxError
  {
    internal SyntaxError(XmlElement element)
    {
      Module = element.GetAttribute("module");
      Line = int.Parse(element.GetAttribute("line"));
      Text = element.GetAttribute("text");
    }

    public string Module { get; private set; }
    public int Line { get; private set; }
    public string Text { get; private set; }

    public override string ToString()
    {
      return Module + " line " + Line + ": " + Text;
    }
  }

  public class Task
  {
    private readonly string m_MainModule;
    private readonly List<SyntaxError> m_SyntaxErrors = new List<SyntaxError>();

    internal Task(Rapid rapid, XmlElement element)
    {
      Rapid = rapid;
      Name = element.GetAttribute("name");
      Motion = element.GetAttribute("motion") == "true";
      m_MainModule = element.GetAttribute("mainModule");
      ProgramPointer = new ProgramPointer();
      ProgramPointer.Module = element.GetAttribute("programPointer");
      foreach (XmlElement error in element.SelectNodes("SyntaxError"))
      {
        m_SyntaxErrors.Add(new SyntaxError(error));
      }
    }

    public Rapid Rapid { get; private set; }
    public string Name { get; private set; }
    public bool Motion { get; private set; }
    public ProgramPointer ProgramPointer { get; private set; }

    /// <summary>Sets the program pointer to the task's main module.</summary>
    public uint ResetProgramPointer()
    {
      if (string.IsNullOrEmpty(m_MainModule))
      {
        return Rapid.NoMainModule;
      }
      ProgramPointer.Module = m_MainModule;
      return Controller.Ok;
    }

    /// <summary>The simulated task's modules are linked as they are read.</summary>
    public void Link()
    {
    }

    public SyntaxError[] CheckSyntax()
    {
      return m_SyntaxErrors.ToArray();
    }
  }

  /// <summary>Program execution; the first task is the default task.</summary>
  public class Rapid : Mastership
  {
    internal const uint NoProgramPointer = 0xc0049001;
    internal const uint NoMainModule = 0xc0049002;
    private readonly List<Task> m_Tasks = new List<Task>();
    private HoldToRunCommand m_HoldToRun;

    internal Rapid(XmlElement root)
    {
      foreach (XmlElement task in root.SelectNodes("Task"))
      {
        m_Tasks.Add(new Task(this, task));
      }
    }

    public Task[] Tasks
    {
      get { return m_Tasks.ToArray(); }
    }

    public Task DefaultTask
    {
      get { return m_Tasks.Count > 0 ? m_Tasks[0] : null; }
    }

    /// <summary>The last hold-to-run command.</summary>
    public HoldToRunCommand HoldToRun
    {
      get { return m_HoldToRun; }
      set
      {
        m_HoldToRun = value;
        Log.Msg(Log.Severity.Informational, "RAPID hold-to-run " + value);
      }
    }

    /// <summary>The last execution command that the controller carried out.</summary>
    public string LastCommand { get; private set; }

    public Task GetTask(string name)
    {
      return m_Tasks.Find(delegate(Task task) { return task.Name == name; });
    }

    public uint Start()
    {
      return Execute("Start", true);
    }

    public uint Stop()
    {
      return Execute("Stop", false);
    }

    public uint StepForward()
    {
      return Execute("StepForward", true);
    }

    public uint StepBackward()
    {
      return Execute("StepBackward", true);
    }

    /// <summary>Carries a command out, if it needs one, only with a program pointer in the default task.</summary>
    private uint Execute(string command, bool needsProgramPointer)
    {
      if (needsProgramPointer && (DefaultTask == null || string.IsNullOrEmpty(DefaultTask.ProgramPointer.Module)))
      {
        return NoProgramPointer;
      }
      LastCommand = command;
      Log.Msg(Log.Severity.Informational, "RAPID " + command);
      return Controller.Ok;
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem
{
  public class IOSignal
  {
    private double m_Value;

    internal IOSignal(XmlElement element)
    {
      Name = element.GetAttribute("name");
      m_Value = double.Parse(Controller.Attribute(element, "value", "0"), System.Globalization.CultureInfo.InvariantCulture);
    }

    public event Handler<IOSignal, double> ValueChanged;

    public string Name { get; private set; }

    public double Value
    {
      get { return m_Value; }
      set
      {
        if (m_Value == value)
        {
          return;
        }
        m_Value = value;
        if (ValueChanged != null)
        {
          ValueChanged(this, value);
        }
      }
    }
  }

  public class IOSystem
  {
    private readonly Dictionary<string, IOSignal> m_Signals = new Dictionary<string, IOSignal>();

    internal IOSystem(XmlElement root)
    {
      foreach (XmlElement signal in root.SelectNodes("Signal"))
      {
        m_Signals[signal.GetAttribute("name")] = new IOSignal(signal);
      }
    }

    /// <summary>The signal of that name, or null if the controller has none.</summary>
    public IOSignal GetSignal(string name)
    {
      IOSignal signal;
      return m_Signals.TryGetValue(name, out signal) ? signal : null;
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion
{
  public enum RobMechUnitStatus
  {
    Unknown, NoRevData, NotCalibrated, NoMotorUnitIdString, NoSerialNumberMotorUnit, MotorUnitIdMismatch, Ok,
    UnActivated, InternalDataError
  }

  public class MechanicalUnit
  {
    internal MechanicalUnit(XmlElement element)
    {
      Name = element.GetAttribute("name");
      Task = element.GetAttribute("task");
      Status = (RobMechUnitStatus)Enum.Parse(typeof(RobMechUnitStatus), Controller.Attribute(element, "status", "Ok"));
    }

    public string Name { get; private set; }

    /// <summary>The name of the unit's RAPID task; empty if it has none.</summary>
    public string Task { get; private set; }
    public RobMechUnitStatus Status { get; private set; }
  }

  public class Jogging
  {
    /// <summary>The name of the mechanical unit being jogged.</summary>
    public string MechanicalUnit { get; set; }
  }

  public class Motion
  {
    private readonly List<MechanicalUnit> m_Units = new List<MechanicalUnit>();

    internal Motion(XmlElement root)
    {
      foreach (XmlElement unit in root.SelectNodes("MechanicalUnit"))
      {
        m_Units.Add(new MechanicalUnit(unit));
      }
      Jogging = new Jogging();
      Jogging.MechanicalUnit = m_Units.Count > 0 ? m_Units[0].Name : "";
    }

    public IList<MechanicalUnit> MechanicalUnits
    {
      get { return m_Units.AsReadOnly(); }
    }

    public Jogging Jogging { get; private set; }

    public MechanicalUnit GetMechanicalUnit(string name)
    {
      return m_Units.Find(delegate(MechanicalUnit unit) { return unit.Name == name; });
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.UAS
{
  public class User
  {
    /// <summary>No user logged in.</summary>
    public static readonly User None = new User("(none)", new List<string>());

    internal User(string name, List<string> grants)
    {
      Name = name;
      Grants = grants;
    }

    public string Name { get; private set; }
    internal List<string> Grants { get; private set; }
  }

  /// <summary>The users with their grants and the application grants with their descriptions.</summary>
  public class UAS
  {
    private readonly Controller m_Controller;
    private readonly Dictionary<string, User> m_Users = new Dictionary<string, User>();
    private readonly Dictionary<string, string> m_ApplicationGrants = new Dictionary<string, string>();

    internal UAS(Controller controller, XmlElement root)
    {
      m_Controller = controller;
      DefaultUser = Controller.Attribute(root, "defaultUser", "Default User");
      foreach (XmlElement user in root.SelectNodes("User"))
      {
        List<string> grants = new List<string>();
        foreach (XmlElement grant in user.SelectNodes("Grant"))
        {
          grants.Add(grant.GetAttribute("name"));
        }
        m_Users[user.GetAttribute("name")] = new User(user.GetAttribute("name"), grants);
      }
      foreach (XmlElement grant in root.SelectNodes("ApplicationGrant"))
      {
        m_ApplicationGrants[grant.GetAttribute("name")] = grant.GetAttribute("description");
      }
      User = User.None;
    }

    public event Handler<Controller, User> UserChanged;

    internal string DefaultUser { get; private set; }

    /// <summary>The user logged in; User.None if there is none.</summary>
    public User User { get; private set; }

    /// <summary>Logs a user in; one that controller.xml does not list has no grants.</summary>
    public void Login(string name)
    {
      User user;
      ChangeUser(m_Users.TryGetValue(name, out user) ? user : new User(name, new List<string>()));
    }

    public void Logoff()
    {
      ChangeUser(User.None);
    }

    private void ChangeUser(User user)
    {
      User = user;
      if (UserChanged != null)
      {
        UserChanged(m_Controller, user);
      }
    }

    public bool CheckUserGrant(string grant)
    {
      return User.Grants.Contains(grant);
    }

    /// <summary>Whether the controller knows the application grant.</summary>
    public bool CheckUasApplicationGrant(string grant)
    {
      return m_ApplicationGrants.ContainsKey(grant);
    }

    public bool CheckUserApplicationGrant(string grant)
    {
      return CheckUasApplicationGrant(grant) && CheckUserGrant(grant);
    }

    public string GetApplicationGrantDescription(string grant)
    {
      string description;
      return m_ApplicationGrants.TryGetValue(grant, out description) ? description : "";
    }
  }
}
