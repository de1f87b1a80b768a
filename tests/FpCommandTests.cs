using System.Drawing;
using System.IO;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport;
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
      string answer = Path.Combine(pendant.Disk, "HOME", "answer.txt");
      FpCommand.Instance.Deliver("FPCmd--ps -f HOME/screen.bmp -r HOME/answer.txt");

      Pendant.Pump(delegate { return File.Exists(answer) && new FileInfo(answer).Length > 0; });
      Assert.Equal("Transfer OK", File.ReadAllText(answer));
      using (Bitmap picture = new Bitmap(Path.Combine(pendant.Disk, "HOME", "screen.bmp")))
      {
        Assert.Equal(pendant.Application.Size, picture.Size);
      }
    }
  }
}
