// Stand-in for the shared libraries (delegates, logging, resources) that src/ uses; not the real ones.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;

namespace DRAVEVIO.Robotics.Paint
{
  public delegate void Handler<T>(T sender);
  public delegate void Handler<T1, T2>(T1 sender, T2 value);
  public delegate void Handler<T1, T2, T3>(T1 sender, T2 value1, T3 value2);
}

namespace DRAVEVIO.Robotics.Paint.Log2
{
  /// <summary>
  /// Writes the log's lines to standard error.
  /// </summary>
  internal static class LogWriter
  {
    internal static void Write(string line)
    {
      Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.Logging
{
  public static class Log
  {
    public enum Severity { Debug, Informational, Warning, Error, EXTENSION }

    public static void Msg(Severity severity, string text)
    {
      Log2.LogWriter.Write(severity + ": " + text);
    }

    public static void Exception(System.Exception ex)
    {
      Log2.LogWriter.Write("Exception: " + ex.GetType().FullName + ": " + ex.Message);
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.Resources
{
  /// <summary>
  /// The strings of one set of embedded resources; a missing id gives the id itself.
  /// </summary>
  public class Resources
  {
    private readonly System.Resources.ResourceManager m_Manager;

    internal Resources(System.Resources.ResourceManager manager)
    {
      m_Manager = manager;
    }

    public string GetString(string id)
    {
      try
      {
        return (m_Manager == null ? null : m_Manager.GetString(id)) ?? id;
      }
      catch (MissingManifestResourceException)
      {
        return id;
      }
    }
  }

  public class ResourceManager
  {
    private static readonly ResourceManager m_Instance = new ResourceManager();
    private readonly Dictionary<string, Resources> m_Loaded = new Dictionary<string, Resources>();

    public static ResourceManager Instance
    {
      get { return m_Instance; }
    }

    /// <summary>Loads the resources named after the owner's type, from the type's assembly.</summary>
    public Resources LoadResources(object owner)
    {
      return LoadResources(owner.GetType());
    }

    public Resources LoadResources(Type type)
    {
      return Load(type.FullName, type.Assembly);
    }

    /// <summary>Loads the resources of that name from whichever loaded assembly embeds them.</summary>
    public Resources LoadResources(string name)
    {
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        if (!assembly.IsDynamic && Array.IndexOf(assembly.GetManifestResourceNames(), name + ".resources") >= 0)
        {
          return Load(name, assembly);
        }
      }
      return new Resources(null);
    }

    private Resources Load(string name, Assembly assembly)
    {
      lock (m_Loaded)
      {
        Resources resources;
        if (!m_Loaded.TryGetValue(name, out resources))
        {
          resources = new Resources(new System.Resources.ResourceManager(name, assembly));
          m_Loaded[name] = resources;
        }
        return resources;
      }
    }
  }
}
