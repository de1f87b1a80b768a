// Stand-in for the pendant framework's interfaces, GUI bases, attributes and hardware; not the real
// framework. The GUI bases are Windows Forms user controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;

namespace DRAVEVIO.Robotics.Paint.TPU
{
  public delegate void EventHandler<T1, T2>(T1 sender, T2 value);
  public delegate bool TpuKeyEventHandler(object sender, enumKeys key);

  public enum enumIndicatorType { Information, Warning, Error }
  public enum enumKeys { KEY_ENTER, KEY_STOP, KEY_STEPFORWARD, KEY_STEPBACKWARD, KEY_MENUQUICK }
  public enum AccessibilityState { Accessible, Restricted, Hidden }
  public enum TpuPopupLocation { Center }

  public class TpuKeyEventArgs : EventArgs
  {
    public TpuKeyEventArgs(enumKeys keyData)
    {
      KeyData = keyData;
    }

    public enumKeys KeyData { get; private set; }
  }

  public interface ITpuApplication
  {
    TpuWindowBase ActiveScreen { get; }
    ITpuStartup TpuStartup { get; }
    Hardware.Hardware Hardware { get; }
    void TpuShowMessage(string text, enumIndicatorType indicator);
    void SetShortcutMenu(TpuShortcutMenu menu);
    void UpdateShortcutMenu();
    void SetMenuUas(IMenuUas menuUas);
    void AddPlugIn(ITpuPlugIn plugIn);
    Bitmap GenerateScreenDump();
  }

  public interface ITpuStartup
  {
    ITpuApplication TpuApplication { get; }
    void Trace(string text);
  }

  public interface ITpuPlugIn
  {
    void Initialize(ITpuApplication iTpuApplication);
  }

  public interface ITpuInizializer
  {
    string Description { get; }
    bool Initialize(ITpuStartup startup);
  }

  public interface ITpuAccessibility
  {
    event Handler<ITpuAccessibility> AccessibilityChanged;
    AccessibilityState Accessible { get; }
    string RestrictionText { get; }
  }

  public interface ITpuTpuWndDiagnosisEntry
  {
    bool Check();
    string CheckText { get; }
    string ErrorDetails { get; }
  }

  public interface IMenuUas
  {
    bool CheckIfUserHasGrant(string name);
    bool CheckIfUserHasGrant(string name, string mode);
    event Handler<IMenuUas> Changed;
  }

  public class TpuPopupBaseEventArgs : EventArgs
  {
    public TpuPopupBaseEventArgs(TpuPopupBase popup)
    {
      Popup = popup;
    }

    public TpuPopupBase Popup { get; private set; }
  }

  /// <summary>
  /// Base of screens and popups: holds the application and the popups shown on top of it.
  /// </summary>
  public class TpuGuiBase : UserControl
  {
    protected ITpuApplication m_iTpuApplication;
    private readonly List<TpuPopupBase> m_Popups = new List<TpuPopupBase>();

    public event System.EventHandler<TpuPopupBaseEventArgs> OnPopupFinished;

    public ITpuApplication TpuApplication
    {
      get { return m_iTpuApplication; }
    }

    public bool Initialize(ITpuApplication iTpuApplication, XmlNode xmlConfiguration)
    {
      m_iTpuApplication = iTpuApplication;
      return TpuInitialize(iTpuApplication, xmlConfiguration);
    }

    protected virtual bool TpuInitialize(ITpuApplication iTpuApplication, XmlNode xmlConfiguration)
    {
      return true;
    }

    protected void TpuShowMessage(string text, enumIndicatorType indicator)
    {
      m_iTpuApplication.TpuShowMessage(text, indicator);
    }

    public void TpuShowPopup(TpuPopupBase popup)
    {
      TpuShowPopup(popup, TpuPopupLocation.Center);
    }

    /// <summary>Puts the popup on top of this window and makes it the active popup.</summary>
    public void TpuShowPopup(TpuPopupBase popup, TpuPopupLocation location)
    {
      popup.m_Owner = this;
      m_Popups.Add(popup);
      Controls.Add(popup);
      popup.Location = new Point(Math.Max(0, (Width - popup.Width) / 2), Math.Max(0, (Height - popup.Height) / 2));
      popup.BringToFront();
    }

    public TpuPopupBase TpuGetActivePopupWindow()
    {
      return m_Popups.Count == 0 ? null : m_Popups[m_Popups.Count - 1];
    }

    internal void PopupFinished(TpuPopupBase popup)
    {
      m_Popups.Remove(popup);
      Controls.Remove(popup);
      if (OnPopupFinished != null)
      {
        OnPopupFinished(this, new TpuPopupBaseEventArgs(popup));
      }
    }
  }

  public class TpuWindowBase : TpuGuiBase
  {
  }

  /// <summary>A menu screen that lists other screens.</summary>
  public class TpuWndMenu : TpuWindowBase
  {
    private readonly List<TpuWindowBase> m_Windows = new List<TpuWindowBase>();

    public IList<TpuWindowBase> Windows
    {
      get { return m_Windows.AsReadOnly(); }
    }

    public void AddWindow(TpuWindowBase window)
    {
      m_Windows.Add(window);
    }
  }

  public class TpuPopupBase : TpuGuiBase
  {
    internal TpuGuiBase m_Owner;

    /// <summary>Takes the popup away, deactivates it and tells its owner.</summary>
    protected void TpuFinishPopup()
    {
      TpuGuiBase owner = m_Owner;
      if (owner == null)
      {
        return;
      }
      m_Owner = null;
      TpuDeactivate();
      owner.PopupFinished(this);
    }

    protected void TpuFinishWindow()
    {
      TpuFinishPopup();
    }

    protected virtual void TpuDeactivate()
    {
    }
  }

  public class TpuKeyboardHookupBase
  {
    protected ITpuApplication m_iTpuApplication;

    public virtual bool Initialize(ITpuApplication tpuApplication, XmlElement xmlElement)
    {
      m_iTpuApplication = tpuApplication;
      return true;
    }

    public virtual bool TpuKeyDown(TpuKeyEventArgs tpuKey)
    {
      return false;
    }

    public virtual bool TpuKeyUp(TpuKeyEventArgs tpuKey)
    {
      return false;
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.TPU.Attributes
{
  /// <summary>Marks a screen class of a user screen assembly.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class TpuScreen : Attribute
  {
  }

  /// <summary>Marks a plug-in class of a user screen assembly.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class TpuPlugin : Attribute
  {
  }
}

namespace DRAVEVIO.Robotics.Paint.TPU.Hardware
{
  public class Hardware
  {
    protected Hardware(Keyboard keyboard)
    {
      Keyboard = keyboard;
    }

    public Keyboard Keyboard { get; private set; }
  }

  public class Keyboard
  {
    private readonly HashSet<enumKeys> m_Pressed = new HashSet<enumKeys>();

    /// <summary>True while the key is held.</summary>
    public bool IsKeypressed(enumKeys key)
    {
      lock (m_Pressed)
      {
        return m_Pressed.Contains(key);
      }
    }

    /// <summary>Returns false when the key already was in that state.</summary>
    protected bool SetPressed(enumKeys key, bool pressed)
    {
      lock (m_Pressed)
      {
        return pressed ? m_Pressed.Add(key) : m_Pressed.Remove(key);
      }
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.TPU.Hardware.PxTPU
{
  public class Hardware : DRAVEVIO.Robotics.Paint.TPU.Hardware.Hardware
  {
    public Hardware() : base(new Keyboard())
    {
    }
  }

  public class Keyboard : DRAVEVIO.Robotics.Paint.TPU.Hardware.Keyboard
  {
    public event Handler<Keyboard, TpuKeyEventArgs> OnKeyDown;
    public event Handler<Keyboard, TpuKeyEventArgs> OnKeyUp;

    /// <summary>The host presses a key; a key already held raises nothing.</summary>
    public bool Press(enumKeys key)
    {
      if (!SetPressed(key, true))
      {
        return false;
      }
      if (OnKeyDown != null)
      {
        OnKeyDown(this, new TpuKeyEventArgs(key));
      }
      return true;
    }

    /// <summary>The host releases a key.</summary>
    public bool Release(enumKeys key)
    {
      if (!SetPressed(key, false))
      {
        return false;
      }
      if (OnKeyUp != null)
      {
        OnKeyUp(this, new TpuKeyEventArgs(key));
      }
      return true;
    }
  }
}
