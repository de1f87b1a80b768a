/*
 * Tests the storage selection popup. It lists the devices with an icon per storage type, read as
 * GIF files from the resource folder, and puts the cursor on the device matching the current one.
 * Enter then returns the chosen device and closes the popup.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using Xunit;

namespace Tests
{
  public class SelectStorageTests
  {
    [Fact]
    public void ListsStorageDevicesWithTheirIconsAndEnterSelects()
    {
      Pendant pendant = new Pendant();
      // Icons are loaded from ResourceFolder, so it points at the pendant's disk. The three GIFs
      // written there have solid colors, which let the test tell each item's icon by its centre
      // pixel.
      TpuControlBase.ResourceFolder = pendant.Disk + "/";
      foreach (string icon in new[] { "Memorystick32", "HardDrive32", "HardDriveNetwork32" })
      {
        using (Bitmap bitmap = new Bitmap(32, 32))
        {
          using (Graphics graphics = Graphics.FromImage(bitmap))
          {
            graphics.Clear(icon == "Memorystick32" ? Color.Red : icon == "HardDrive32" ? Color.Lime : Color.Blue);
          }
          bitmap.Save(pendant.Disk + "/" + icon + ".gif", System.Drawing.Imaging.ImageFormat.Gif);
        }
      }
      StorageDevice[] devices = { new StorageDevice("USB1", StorageType.PC), new StorageDevice("RAM1", StorageType.Ram),
        new StorageDevice("Server", StorageType.Network), new StorageDevice("HD0", StorageType.HardDrive) };

      // RAM1 is left out of the list, and the current device "server" matches "Server" despite the
      // case, giving cursor 1.
      TpuPopupSelectStorage popup = new TpuPopupSelectStorage(devices, new StorageDevice("server", StorageType.Network));
      pendant.Screen.TpuShowPopup(popup);
      TpuListView list = (TpuListView)popup.Controls["listView"];
      Assert.Equal(new[] { "USB1", "Server", "HD0" }, list.Items.Select(delegate(TpuListViewItem item) { return item.Text; }));
      Assert.Equal(1, list.Cursor);
      Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb(), Color.Lime.ToArgb() },
        list.Items.Select(delegate(TpuListViewItem item) { return ((Bitmap)list.ImageList.Images[item.ImageIndex]).GetPixel(16, 16).ToArgb(); }));

      // Down moves the cursor from Server to HD0, so Enter selects devices[3].
      Pendant.Press(list, Keys.Down);
      Pendant.Press(list, Keys.Enter);
      Assert.Same(devices[3], popup.Selection);
      Assert.Null(pendant.Screen.TpuGetActivePopupWindow());
    }
  }
}
