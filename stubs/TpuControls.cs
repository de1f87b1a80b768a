// Stand-in for the pendant framework's controls and shortcut bar; not the real framework. The controls
// are Windows Forms controls that draw their text plainly.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU.Controls.Internal;

namespace DRAVEVIO.Robotics.Paint.TPU.Controls.Internal
{
  internal static class TextPainter
  {
    internal static void Draw(Graphics graphics, string text, Control control, Rectangle bounds, StringAlignment alignment, StringAlignment lineAlignment)
    {
      using (StringFormat format = new StringFormat())
      using (Brush brush = new SolidBrush(control.ForeColor))
      {
        format.Alignment = alignment;
        format.LineAlignment = lineAlignment;
        graphics.DrawString(text, control.Font, brush, bounds, format);
      }
    }
  }
}

namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
  public enum BorderFrame { None }

  public class TpuControlBase : Control
  {
    private static string m_ResourceFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + "/";

    /// <summary>The folder that holds the controls' images, ending with a separator.</summary>
    public static string ResourceFolder
    {
      get { return m_ResourceFolder; }
      set { m_ResourceFolder = value; }
    }

    public BorderFrame BorderFrame { get; set; }

    public new bool DoubleBuffered
    {
      get { return base.DoubleBuffered; }
      set { base.DoubleBuffered = value; }
    }

    public bool Transparent { get; set; }
  }

  public class TpuLabel : TpuControlBase
  {
    public StringAlignment Alignment { get; set; }
    public StringAlignment LineAlignment { get; set; }

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      TextPainter.Draw(e.Graphics, Text, this, ClientRectangle, Alignment, LineAlignment);
    }
  }

  /// <summary>Raises OnEnter when clicked or when Enter is pressed on it.</summary>
  public class TpuButton : TpuLabel
  {
    public event EventHandler<TpuButton, TpuKeyEventArgs> OnEnter;

    public int TpuNavigateLeft { get; set; }
    public int TpuNavigateRight { get; set; }

    protected override void OnClick(EventArgs e)
    {
      base.OnClick(e);
      RaiseEnter();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (e.KeyCode == Keys.Enter)
      {
        RaiseEnter();
      }
    }

    private void RaiseEnter()
    {
      if (OnEnter != null)
      {
        OnEnter(this, new TpuKeyEventArgs(enumKeys.KEY_ENTER));
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
    }
  }

  public class TpuPictureBox : TpuControlBase
  {
    public Image Image { get; set; }

    /// <summary>Whether the image is stretched to the control.</summary>
    public new bool Scale { get; set; }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (Image != null)
      {
        e.Graphics.DrawImage(Image, Scale ? ClientRectangle : new Rectangle(Point.Empty, Image.Size));
      }
    }
  }

  public class TpuScrollableControlBase : TpuControlBase
  {
    public enum enumScrollBars { None }

    public enumScrollBars ScrollBars { get; set; }
  }

  public class TpuListViewItem
  {
    public TpuListViewItem(string text, int imageIndex, object tag)
    {
      Text = text;
      ImageIndex = imageIndex;
      Tag = tag;
    }

    public string Text { get; set; }
    public int ImageIndex { get; set; }
    public object Tag { get; set; }
  }

  /// <summary>A list whose cursor the arrow keys move; Enter raises OnEnter.</summary>
  public class TpuListView : TpuScrollableControlBase
  {
    public enum ViewModes { LargeIcons }
    public delegate void TpuListView_OnEnter();

    private readonly List<TpuListViewItem> m_Items = new List<TpuListViewItem>();

    public event TpuListView_OnEnter OnEnter;

    public ImageList ImageList { get; set; }
    public ViewModes ViewMode { get; set; }
    public int Spacing { get; set; }

    public List<TpuListViewItem> Items
    {
      get { return m_Items; }
    }

    /// <summary>The index of the item under the cursor.</summary>
    public new int Cursor { get; set; }

    public void TpuInvalidate()
    {
      Invalidate();
    }

    protected override bool IsInputKey(Keys keyData)
    {
      return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Enter || base.IsInputKey(keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      switch (e.KeyCode)
      {
        case Keys.Up:
          Cursor = Math.Max(0, Cursor - 1);
          break;
        case Keys.Down:
          Cursor = Math.Min(m_Items.Count - 1, Cursor + 1);
          break;
        case Keys.Enter:
          if (OnEnter != null)
          {
            OnEnter();
          }
          break;
      }
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      int height = (ImageList != null ? ImageList.ImageSize.Height : Font.Height) + Spacing;
      for (int i = 0; i < m_Items.Count; i++)
      {
        Rectangle row = new Rectangle(0, i * height, Width, height);
        if (i == Cursor)
        {
          e.Graphics.FillRectangle(SystemBrushes.Highlight, row);
        }
        if (ImageList != null && m_Items[i].ImageIndex < ImageList.Images.Count)
        {
          e.Graphics.DrawImage(ImageList.Images[m_Items[i].ImageIndex], row.Location);
          row.X += ImageList.ImageSize.Width + Spacing;
        }
        TextPainter.Draw(e.Graphics, m_Items[i].Text, this, row, StringAlignment.Near, StringAlignment.Center);
      }
    }
  }

  /// <summary>A message popup with buttons; pressing one sets Result and finishes the popup.</summary>
  public class TpuPopupMessage : TpuPopupBase
  {
    [Flags]
    public enum Buttons { OK = 1, Cancel = 2 }

    public TpuPopupMessage(string text, Buttons buttons, Buttons defaultButton, string name)
    {
      Name = name;
      Size = new Size(270, 150);
      BackColor = Color.White;
      TpuLabel label = new TpuLabel();
      label.Text = text;
      label.Bounds = new Rectangle(4, 4, 262, 110);
      Controls.Add(label);
      int right = Width - 4;
      foreach (Buttons button in new Buttons[] { Buttons.Cancel, Buttons.OK })
      {
        if ((buttons & button) == 0)
        {
          continue;
        }
        TpuButton tpuButton = new TpuButton();
        tpuButton.Name = tpuButton.Text = button.ToString();
        tpuButton.Alignment = tpuButton.LineAlignment = StringAlignment.Center;
        tpuButton.Bounds = new Rectangle(right - 64, 122, 64, 24);
        tpuButton.OnEnter += delegate(TpuButton sender, TpuKeyEventArgs value)
        {
          Result = button;
          TpuFinishPopup();
        };
        Controls.Add(tpuButton);
        if (button == defaultButton)
        {
          ActiveControl = tpuButton;
        }
        right -= 70;
      }
    }

    /// <summary>The button pressed.</summary>
    public Buttons Result { get; private set; }
  }
}

namespace DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar
{
  public class TpuShortcut
  {
    public TpuShortcut(string text, string id, object tag)
    {
      Text = text;
      ID = id;
      Tag = tag;
    }

    public string Text { get; set; }
    public string ID { get; private set; }
    public object Tag { get; private set; }
    public bool Selected { get; set; }
  }

  /// <summary>The items of a shortcut bar; the host raises the commands of its buttons.</summary>
  public class TpuShortcutMenu
  {
    private readonly List<TpuShortcut> m_Items = new List<TpuShortcut>();

    public event EventHandler<TpuShortcutMenu, TpuShortcut> OnCommnadDown;
    public event EventHandler<TpuShortcutMenu, TpuShortcut> OnCommnadUp;

    public IList<TpuShortcut> Items
    {
      get { return m_Items.AsReadOnly(); }
    }

    /// <summary>How many items the menu has.</summary>
    public int SubItems
    {
      get { return m_Items.Count; }
    }

    public void Reset()
    {
      m_Items.Clear();
    }

    public void AddSubItem(TpuShortcut shortcut)
    {
      m_Items.Add(shortcut);
    }

    /// <summary>The host's button of this item is pressed.</summary>
    public void CommandDown(TpuShortcut shortcut)
    {
      if (OnCommnadDown != null)
      {
        OnCommnadDown(this, shortcut);
      }
    }

    /// <summary>The host's button of this item is released.</summary>
    public void CommandUp(TpuShortcut shortcut)
    {
      if (OnCommnadUp != null)
      {
        OnCommnadUp(this, shortcut);
      }
    }
  }
}
