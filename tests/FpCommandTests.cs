/*
 * Tests the screen-dump command delivered through FpCommand. The plug-in is added, a message is
 * shown and given 300 ms to paint, and then the command asks for a picture and an answer file
 * under HOME. Once the answer file has text, the test checks that text, that the picture has the
 * form's client size, and that the top 20 rows, where the message label sits, hold a pixel
 * differing from the form's background.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using Xunit;

namespace Tests
{
  public class FpCommandTests
  {
    [Fact]
    public void ScreenDumpCommandWritesPictureAndAnswer()
    {
      Pendant pendant = new Pendant();
      pendant.Application.AddPlugIn(new TpuFpCommand());
      pendant.Application.TpuShowMessage("Painting cell ready", enumIndicatorType.Information);
      Stopwatch shown = Stopwatch.StartNew();
      // GenerateScreenDump copies what is on the screen, so the label must be painted before the
      // command runs.
      Pendant.Pump(delegate { return shown.ElapsedMilliseconds > 300; });
      string answer = Path.Combine(pendant.Disk, "HOME", "answer.txt");
      FpCommand.Instance.Deliver("FPCmd--ps -f HOME/screen.bmp -r HOME/answer.txt");

      // The test waits for a non-empty file rather than just an existing one, so it does not read
      // the answer before its text is written.
      Pendant.Pump(delegate { return File.Exists(answer) && new FileInfo(answer).Length > 0; });
      Assert.Equal("Transfer OK", File.ReadAllText(answer));
      using (Bitmap picture = new Bitmap(Path.Combine(pendant.Disk, "HOME", "screen.bmp")))
      {
        Assert.Equal(pendant.Application.ClientSize, picture.Size);
        // The message line is at the top: its text leaves pixels that are not the form's background.
        int background = pendant.Application.BackColor.ToArgb();
        bool drawn = false;
        for (int x = 0; x < picture.Width && !drawn; x++)
        {
          for (int y = 0; y < 20 && !drawn; y++)
          {
            drawn = picture.GetPixel(x, y).ToArgb() != background;
          }
        }
        Assert.True(drawn, "The screen dump is blank where the message is shown.");
      }
    }
  }
}
