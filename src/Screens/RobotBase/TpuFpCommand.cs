/*
 * Turns screen-dump commands from the system event service into files on the controller. The
 * constructor subscribes to the FpCommand event, and each command is split on spaces. A five-token
 * "FPCmd--ps" command supplies its third and fifth tokens as the image path and a response path.
 * PrintScreen captures the screen on the UI thread, waits for it, then writes the bitmap followed
 * by a short confirmation file.
 */
using System;
using System.IO;

using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.IO.FileServices;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.TPU;

using File = DRAVEVIO.Robotics.Paint.IO.FileServices.File;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
  public class TpuFpCommand : TpuWindowBaseRobot, ITpuPlugIn
  {
    public delegate void GuiDelegate();

    public TpuFpCommand()
    {
      FpCommand.Instance.OnFpCommand += new Handler<string>(fpCommand_OnFpCommand);
    }

    /// <summary>
    /// Handles a command received from the system event service.
    /// </summary>
    /// <param name="command">The string recieved from system event service</param>
    private void fpCommand_OnFpCommand(string command)
    {
      string[] args = command.Split(' ');

      if(args == null)
      {
        return;
      }

      if(args.Length > 0)
      {
        switch(args[0])
        {
          // For example, "FPCmd--ps x a.bmp y r.txt" gives image path a.bmp and response path
          // r.txt. A ps command with any other token count is ignored without logging.
          case "FPCmd--ps":
            if(args.Length == 5)
            {
              if(!PrintScreen(args[2], args[4]))
              {                
                Log.Msg(Log.Severity.Error, string.Format("'{0}' failed!", args[0]));                
              }
            }
            break;          
          default:
            Log.Msg(Log.Severity.Error, string.Format("Unnknown command: '{0}'.", command));
            break;
        }
      }      
    }

    /// <summary>
    /// Capture the TPU client gui and copy it to a file #1 and write information to file #2.
    /// </summary>
    /// <param name="imagePath">File 1, to capture the gui</param>
    /// <param name="responsePath">File 2</param>
    /// <returns></returns>
    private bool PrintScreen(string imagePath, string responsePath)
    {
      Bitmap capturedImage = null;

      ManualResetEvent imageReady = new ManualResetEvent(false);
      imageReady.Reset();

      // The capture runs through BeginInvoke on the window's thread. This thread waits on the
      // event, so the bitmap is read only after the delegate has set it.
      this.BeginInvoke(new GuiDelegate(delegate()
      {
        capturedImage = TpuApplication.GenerateScreenDump();
        imageReady.Set();
      }));

      File file = TpuWindowBaseRobot.GetController().FileServices.CreateFile(imagePath);
      // Waits at most 5000 ms; on timeout the method returns false without writing to either file.
      if(imageReady.WaitOne(5000, false))
      {
        using(Stream stream = file.GetWriteStream())
        {
          if(stream == null)
          {
            return false;
          }

          using(MemoryStream ms = new MemoryStream())
          {
            // Encoded as BMP into memory first, then copied to the controller write stream as one
            // byte array.
            capturedImage.Save(ms, ImageFormat.Bmp);
            capturedImage.Dispose();
            byte[] ba = ms.ToArray();
            stream.Write(ba, 0, ba.Length);
            stream.Flush();
            stream.Close();
          }
        }

        // The response file is written only after the image write has completed, so its "Transfer
        // OK" text signals that the image is in place.
        File responseFile = TpuWindowBaseRobot.GetController().FileServices.CreateFile(responsePath);
        using(Stream stream = responseFile.GetWriteStream())
        {
          if(stream == null)
          {
            return false;
          }
          byte[] ba = System.Text.Encoding.ASCII.GetBytes("Transfer OK");
          stream.Write(ba, 0, ba.Length);
          stream.Flush();
          stream.Close();
        }
        
        return true;
      }
      else
      {
        return false;
      }
    }
    #region ITpuPlugIn Members

    public void Initialize(ITpuApplication iTpuApplication)
    {
      m_iTpuApplication = iTpuApplication;
    }

    #endregion
  }
}
