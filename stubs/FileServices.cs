// Stand-in for the shared file services library: real files below a local root folder, where '\' and
// '/' both separate folders.
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.IO.FileServices
{
  /// <summary>A file or directory of one file service.</summary>
  public class FileInfo
  {
    internal readonly FileServices Services;
    internal readonly string Path;

    internal FileInfo(FileServices services, string path)
    {
      Services = services;
      Path = path.Replace('\\', '/').TrimEnd('/');
    }

    public string Name
    {
      get { return System.IO.Path.GetFileName(Path); }
    }
  }

  public class File
  {
    private readonly string m_FullPath;

    internal File(string fullPath)
    {
      m_FullPath = fullPath;
    }

    public Stream GetWriteStream()
    {
      Directory.CreateDirectory(System.IO.Path.GetDirectoryName(m_FullPath));
      return new FileStream(m_FullPath, FileMode.Create, FileAccess.Write);
    }
  }

  public abstract class FileServices
  {
    private readonly string m_Root;

    protected FileServices(string root)
    {
      m_Root = root.Replace('\\', '/');
    }

    private string FullPath(string path)
    {
      return System.IO.Path.Combine(m_Root, path.Replace('\\', '/').TrimStart('/'));
    }

    public bool FileExists(string path)
    {
      return System.IO.File.Exists(FullPath(path));
    }

    public Stream Get(string path)
    {
      return System.IO.File.OpenRead(FullPath(path));
    }

    public File CreateFile(string path)
    {
      return new File(FullPath(path));
    }

    public bool DirectoryExists(string path)
    {
      return Directory.Exists(FullPath(path));
    }

    public FileInfo GetDirectory(string path)
    {
      return DirectoryExists(path) ? new FileInfo(this, path) : null;
    }

    /// <summary>The files of a directory; an empty filter means all of them.</summary>
    public ICollection<FileInfo> GetFiles(string directory, string filter)
    {
      List<FileInfo> files = new List<FileInfo>();
      foreach (string file in Directory.GetFiles(FullPath(directory), string.IsNullOrEmpty(filter) ? "*" : filter))
      {
        files.Add(new FileInfo(this, directory.Replace('\\', '/').TrimEnd('/') + "/" + System.IO.Path.GetFileName(file)));
      }
      return files;
    }

    /// <summary>Copies every file of one directory into the other, across file services.</summary>
    public static void CopyFiles(FileInfo fromDir, FileInfo toDir)
    {
      foreach (FileInfo file in fromDir.Services.GetFiles(fromDir.Path, ""))
      {
        using (Stream from = fromDir.Services.Get(file.Path))
        using (Stream to = toDir.Services.CreateFile(toDir.Path + "/" + file.Name).GetWriteStream())
        {
          from.CopyTo(to);
        }
      }
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.IO.FileServices.Local
{
  public class LocalFileServices : FileServices
  {
    public LocalFileServices(string root) : base(root)
    {
    }
  }
}
