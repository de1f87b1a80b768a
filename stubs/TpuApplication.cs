// Stand-in for the pendant application (the host that loads src/): one form that shows the active
// screen, the shortcut bar and the last message, and feeds the keys F5 to F9 to its keyboard; not the
// real application.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;

namespace DRAVEVIO.Robotics.Paint.TPU
{
  public class TpuStartup : ITpuStartup
  {
    internal TpuStartup(ITpuApplication tpuApplication)
    {
      TpuApplication = tpuApplication;
    }

    public ITpuApplication TpuApplication { get; private set; }

    public void Trace(string text)
    {
      Console.WriteLine(text);
    }
  }

  public class TpuApplication : Form, ITpuApplication
  {
    private static readonly Dictionary<Keys, enumKeys> m_KeyMap = new Dictionary<Keys, enumKeys>
    {
      { Keys.F5, enumKeys.KEY_ENTER }, { Keys.F6, enumKeys.KEY_STOP }, { Keys.F7, enumKeys.KEY_STEPFORWARD },
      { Keys.F8, enumKeys.KEY_STEPBACKWARD }, { Keys.F9, enumKeys.KEY_MENUQUICK }
    };

    private readonly TpuStartup m_Startup;
    private readonly Hardware.PxTPU.Hardware m_Hardware = new Hardware.PxTPU.Hardware();
    private readonly List<ITpuPlugIn> m_PlugIns = new List<ITpuPlugIn>();
    private readonly List<TpuKeyboardHookupBase> m_KeyboardHookUps = new List<TpuKeyboardHookupBase>();
    private readonly Label m_Message = new Label();
    private readonly FlowLayoutPanel m_ShortcutBar = new FlowLayoutPanel();
    private readonly Panel m_ScreenArea = new Panel();
    private TpuWindowBase m_ActiveScreen;
    private TpuShortcutMenu m_ShortcutMenu;

    public TpuApplication()
    {
      Text = "Pendant";
      ClientSize = new Size(640, 480);
      KeyPreview = true;
      m_Message.Dock = DockStyle.Top;
      m_ShortcutBar.Dock = DockStyle.Bottom;
      m_ShortcutBar.Height = 36;
      m_ScreenArea.Dock = DockStyle.Fill;
      Controls.Add(m_ScreenArea);
      Controls.Add(m_ShortcutBar);
      Controls.Add(m_Message);
      m_Startup = new TpuStartup(this);
    }

    public ITpuStartup TpuStartup
    {
      get { return m_Startup; }
    }

    public Hardware.Hardware Hardware
    {
      get { return m_Hardware; }
    }

    public IList<ITpuPlugIn> PlugIns
    {
      get { return m_PlugIns.AsReadOnly(); }
    }

    public IMenuUas MenuUas { get; private set; }

    /// <summary>The menu whose shortcut bar is shown.</summary>
    public TpuShortcutMenu ShortcutMenu
    {
      get { return m_ShortcutMenu; }
    }

    public string LastMessage { get; private set; }
    public enumIndicatorType LastIndicator { get; private set; }

    public TpuWindowBase ActiveScreen
    {
      get { return m_ActiveScreen; }
      set
      {
        m_ScreenArea.Controls.Clear();
        m_ActiveScreen = value;
        if (value != null)
        {
          value.Dock = DockStyle.Fill;
          m_ScreenArea.Controls.Add(value);
        }
      }
    }

    /// <summary>Shows the text and writes it to standard output.</summary>
    public void TpuShowMessage(string text, enumIndicatorType indicator)
    {
      LastIndicator = indicator;
      LastMessage = text;
      Console.WriteLine(indicator + ": " + text);
      RunOnGui(delegate { m_Message.Text = indicator + ": " + text; });
    }

    public void SetShortcutMenu(TpuShortcutMenu menu)
    {
      m_ShortcutMenu = menu;
      UpdateShortcutMenu();
    }

    /// <summary>Lays out one button for each item of the shortcut menu.</summary>
    public void UpdateShortcutMenu()
    {
      RunOnGui(delegate
      {
        m_ShortcutBar.Controls.Clear();
        if (m_ShortcutMenu == null)
        {
          return;
        }
        TpuShortcutMenu menu = m_ShortcutMenu;
        foreach (TpuShortcut shortcut in menu.Items)
        {
          TpuShortcut item = shortcut;
          Button button = new Button();
          button.Text = item.Text;
          button.BackColor = ShortcutColor(item);
          button.MouseDown += delegate { menu.CommandDown(item); button.BackColor = ShortcutColor(item); };
          button.MouseUp += delegate { menu.CommandUp(item); UpdateShortcutMenu(); };
          m_ShortcutBar.Controls.Add(button);
        }
      });
    }

    /// <summary>Green while the item is selected; the held button is recoloured, not rebuilt, so its release still comes.</summary>
    private static Color ShortcutColor(TpuShortcut item)
    {
      return item.Selected ? Color.LightGreen : SystemColors.Control;
    }

    public void SetMenuUas(IMenuUas menuUas)
    {
      MenuUas = menuUas;
    }

    /// <summary>Creates the handle of a plug-in that is a control, then initializes it.</summary>
    public void AddPlugIn(ITpuPlugIn plugIn)
    {
      if (plugIn is Control)
      {
        IntPtr handle = ((Control)plugIn).Handle;
      }
      m_PlugIns.Add(plugIn);
      plugIn.Initialize(this);
    }

    public void AddKeyboardHookUp(TpuKeyboardHookupBase hookUp)
    {
      m_KeyboardHookUps.Add(hookUp);
    }

    /// <summary>The form's client area as it is on the screen (DrawToBitmap leaves out the child controls under Mono).</summary>
    public Bitmap GenerateScreenDump()
    {
      Bitmap bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
      using (Graphics graphics = Graphics.FromImage(bitmap))
      {
        graphics.CopyFromScreen(PointToScreen(Point.Empty), Point.Empty, ClientSize);
      }
      return bitmap;
    }

    /// <summary>A key is pressed: the keyboard's events, then every keyboard hook-up.</summary>
    public void PressKey(enumKeys key)
    {
      if (((Hardware.PxTPU.Keyboard)m_Hardware.Keyboard).Press(key))
      {
        foreach (TpuKeyboardHookupBase hookUp in m_KeyboardHookUps)
        {
          hookUp.TpuKeyDown(new TpuKeyEventArgs(key));
        }
      }
    }

    public void ReleaseKey(enumKeys key)
    {
      if (((Hardware.PxTPU.Keyboard)m_Hardware.Keyboard).Release(key))
      {
        foreach (TpuKeyboardHookupBase hookUp in m_KeyboardHookUps)
        {
          hookUp.TpuKeyUp(new TpuKeyEventArgs(key));
        }
      }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      enumKeys key;
      if (m_KeyMap.TryGetValue(e.KeyCode, out key))
      {
        PressKey(key);
        e.Handled = true;
      }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
      enumKeys key;
      if (m_KeyMap.TryGetValue(e.KeyCode, out key))
      {
        ReleaseKey(key);
        e.Handled = true;
      }
    }

    private void RunOnGui(MethodInvoker action)
    {
      if (InvokeRequired)
      {
        BeginInvoke(action);
      }
      else
      {
        action();
      }
    }
  }
}
