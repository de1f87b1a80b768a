namespace DRAVEVIO.Robotics.Paint.TPU
{
  using DRAVEVIO.Robotics.Paint.Logging;
  using DRAVEVIO.Robotics.Paint.Controller.IRC5;
  using DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport.RC;
  using System;
  using System.Threading;

  /// <summary>
  /// Central controller access work for TPU plugins.
  /// </summary>
  public sealed class Controller
  {
    /// <summary>
    /// The host to connect to. As this is not known for the moment this is hard coded to a default value PC-SDK.
    /// Maybe there will be a solution in other release where it is registered.
    /// </summary>
    private static string _host = "192.168.126.1";
    /// <summary>
    /// Single shared instance for the whole process; null until the first GetController call or
    /// SetController.
    /// </summary>
    private static DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller _controller = null;


    /// <summary>
    /// Gets the host to connect to (static version available)
    /// </summary>
    public static string Host
    {
      get { return _host; }
    }

    /// <summary>
    /// Only to be used by the PX TPU framework.
    /// </summary>
    /// <param name="controller"></param>
    public static void SetController(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller)
    {
      // Locks on the host string, the same object GetController locks on, so swapping never
      // overlaps a connect.
      lock (_host)
      {
        _controller = controller;
      }
    }

    /// <summary>
    /// Creates a connection to the controller, if needed. The host used will be the hard coded in PC-SDK definition.
    /// </summary>
    /// <returns>A controller instance.</returns>
    /// <exception cref="Exception">If anything goes wrong.</exception>
    public static DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller GetController()
    {
      try
      {
        // The catch just rethrows, so this behaves like a direct call with no trace delegate.
        return GetController(null);
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// Creates a connection to the controller, if needed. The host used will be the hard coded in PC-SDK definition.
    /// </summary>
    /// <param name="traceMessage">Trace delegate. Will be called from time to time. </param>
    /// <returns>A controller instance.</returns>
    /// <exception cref="Exception">If anything goes wrong.</exception>
    public static DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller GetController(System.Action<string> traceMessage)
    {
      // The whole connect sequence runs under the lock, so other callers block until it ends.
      lock (_host)
      {
        try
        {
          if (_controller == null)
          {
            ManualResetEvent connected = new ManualResetEvent(false);

            if (traceMessage != null)
              traceMessage("GetController");
            Log.Msg(Log.Severity.Debug, "GetController");
            // The instance is stored before it is connected; if anything below throws, the catch
            // drops it again so that the next call connects anew.
            _controller = Controllers.GetController(_host);

            // Retries forever with a one-second pause after each failed attempt; the caller's
            // thread is blocked until the controller reports Connected.
            do
            {
              try
              {
                if (traceMessage != null)
                  traceMessage("Connecting ...");
                Log.Msg(Log.Severity.Debug, "Connecting ...");
                if (_controller.Connect())
                {
                  if (traceMessage != null)
                    traceMessage("Controller connected.");
                  Log.Msg(Log.Severity.Debug, "Controller connected.");
                  connected.Set();
                }

              }
              catch (Exception ex)
              {
                if (traceMessage != null)
                  traceMessage(ex.Message);
                // The pause only follows a thrown exception; Connect returning false without
                // Connected becoming true retries at once.
                Thread.Sleep(1000);
              }

            } while (!_controller.Connected);
            // Runs only once, right after the first successful connect.
            _controller.LoginDefaultUserAsLocal();
          }
        }
        catch (Exception ex)
        {
          Log.Exception(ex);
          _controller = null;
          // Logged here and rethrown so callers still see the failure.
          throw;
        }
        return _controller;
      }
    }
  }
} // namespace DRAVEVIO.Robotics.Paint.TPU
