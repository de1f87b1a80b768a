/*
 * Tests how the pendant answers remote requests for write access. The
 * ControllerMasterRequestHandler plug-in turns the controller's remote request and remote state
 * events into popups on the robot screen, and the popup buttons decide the request. Granting gives
 * up the Rapid and Configuration masters, and revoking takes both back. Each test checks the
 * active popup, what it shows and the request's Granted value, which stays null while undecided.
 */
using System.Threading;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using Xunit;

namespace Tests
{
  public class RemoteAccessTests
  {
    private readonly Pendant m_Pendant = new Pendant();
    private readonly Controller m_Controller;

    /// <summary>
    /// The controller is read after the Pendant constructor has reset it, so it is the one
    /// connected to this test's disk.
    /// </summary>
    public RemoteAccessTests()
    {
      m_Controller = m_Pendant.Controller;
      m_Pendant.Application.AddPlugIn(new ControllerMasterRequestHandler());
    }

    private static RemoteRequest Request(int userId, Privileges privileges, string user)
    {
      RemoteRequest request = new RemoteRequest();
      request.UserID = userId;
      request.Privileges = privileges;
      request.Application = "Offline editor";
      request.User = user;
      request.Location = "Office PC";
      return request;
    }

    /// <summary>
    /// Checks that the active popup is of type T, shows the application, user and location set by
    /// Request, and has an image.
    /// </summary>
    private void AssertShows<T>(string user) where T : TpuPopupBase
    {
      T popup = Assert.IsType<T>(m_Pendant.Screen.TpuGetActivePopupWindow());
      Assert.Equal("Offline editor", popup.Controls["lblApplication"].Text);
      Assert.Equal(user, popup.Controls["lblUser"].Text);
      Assert.Equal("Office PC", popup.Controls["lblLocation"].Text);
      Assert.NotNull(((TpuPictureBox)popup.Controls["pbImage"]).Image);
    }

    [Fact]
    public void RequestFromAnotherThreadShowsPopupAndGrantAnswersIt()
    {
      // The pendant holds both masters first, so the grant can be seen releasing them.
      m_Controller.Rapid.RequestMaster();
      m_Controller.Configuration.RequestMaster();
      RemoteRequest request = Request(5, Privileges.Rapid, "anna");
      // The event is raised on a worker thread, and the popup is only expected after Pump has run
      // the GUI thread's messages.
      Thread eventThread = new Thread(delegate() { m_Controller.RaiseRemoteRequest(request); });
      eventThread.Start();
      eventThread.Join();

      Pendant.Pump(delegate { return m_Pendant.Screen.TpuGetActivePopupWindow() != null; });
      AssertShows<TpuPopupRemoteRequest>("anna");
      Pendant.Click(m_Pendant.Screen.TpuGetActivePopupWindow().Controls["btnGrant"]);

      Assert.Equal(true, request.Granted);
      Assert.False(m_Controller.Rapid.IsMaster);
      Assert.False(m_Controller.Configuration.IsMaster);
      Assert.Null(m_Pendant.Screen.TpuGetActivePopupWindow());
    }

    [Fact]
    public void WithdrawnRequestClosesThePopup()
    {
      RemoteRequest request = Request(5, Privileges.Rapid, "anna");
      m_Controller.RaiseRemoteRequest(request);
      Assert.IsType<TpuPopupRemoteRequest>(m_Pendant.Screen.TpuGetActivePopupWindow());

      // A second request from the same user ID with no privileges withdraws the first, so the
      // popup closes and the first request stays undecided.
      m_Controller.RaiseRemoteRequest(Request(5, Privileges.None, "anna"));
      Assert.Null(m_Pendant.Screen.TpuGetActivePopupWindow());
      Assert.Null(request.Granted);
    }

    [Fact]
    public void StateOfTheRequestingUserShowsItsRequestAndRevokeDeniesIt()
    {
      RemoteRequest request = Request(7, Privileges.Rapid, "anna");
      m_Controller.RaiseRemoteRequest(request);
      Pendant.Click(m_Pendant.Screen.TpuGetActivePopupWindow().Controls["btnGrant"]);

      // The state names the user "state of anna", yet the popup shows "anna", the user of the
      // granted request with the same ID 7.
      m_Controller.RaiseRemoteState(Request(7, Privileges.Rapid, "state of anna"));
      AssertShows<TpuPopupRemoteMaster>("anna");
      Pendant.Click(m_Pendant.Screen.TpuGetActivePopupWindow().Controls["btnRevoke"]);

      Assert.Equal(false, request.Granted);
      Assert.True(m_Controller.Rapid.IsMaster);
      Assert.True(m_Controller.Configuration.IsMaster);
      Assert.Null(m_Pendant.Screen.TpuGetActivePopupWindow());
    }

    [Fact]
    public void NoRemoteUserTakesWriteAccessBackExceptInManualMode()
    {
      // A state with user ID 0 and no privileges means no remote user holds access. In manual mode
      // the pendant does not take the master back; in auto mode it shows the holder's popup first
      // and then takes both masters back.
      m_Controller.Mode = ControllerMode.Manual;
      m_Controller.RaiseRemoteState(Request(7, Privileges.Rapid, "bert"));
      m_Controller.RaiseRemoteState(Request(0, Privileges.None, ""));
      Assert.Null(m_Pendant.Screen.TpuGetActivePopupWindow());
      Assert.False(m_Controller.Rapid.IsMaster);

      m_Controller.Mode = ControllerMode.Auto;
      m_Controller.RaiseRemoteState(Request(7, Privileges.Rapid, "bert"));
      AssertShows<TpuPopupRemoteMaster>("bert");
      m_Controller.RaiseRemoteState(Request(0, Privileges.None, ""));
      Assert.Null(m_Pendant.Screen.TpuGetActivePopupWindow());
      Assert.True(m_Controller.Rapid.IsMaster);
      Assert.True(m_Controller.Configuration.IsMaster);
    }
  }
}
