using System.Text;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Resources;

namespace DRAVEVIO.Robotics.Paint.TPU
{
  /// <summary>
  /// Inherit this class if you are writing a robot related popup.
  /// <example>
  /// <code>
  /// public class TpuNewPopup : TpuPopupBaseRobot
  /// {
  /// }
  /// </code>
  /// </example>
  /// This will give you usefull properties like Controller and RobotResources.
  /// </summary>
  public class TpuPopupBaseRobot : TpuPopupBase
  {
    /// <summary>
    /// Shared by all popups and loaded once, on first use of RobotResources.
    /// </summary>
    private static Resources.Resources m_RobotResources;


    /// <summary>
    /// Gets reference to the instance of the virtual controller.
    /// </summary>
    protected DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller Controller
    {
      get
      {
        // Delegates to TpuWindowBaseRobot.GetController, so popups and robot windows use the same
        // accessor.
        return TpuWindowBaseRobot.GetController();
      }
    }

    
    /// <summary>
    /// Gets the TPU robot resources for the application layer of the
    /// TPU assembly.
    /// Example:
    /// <code>
    /// string aStr = RobotResources.GetString("MyStringId");
    /// </code>
    /// </summary>
    public static Resources.Resources RobotResources
    {
      get
      {
        if (m_RobotResources == null)
        {
          // Resources are looked up by this fixed name, not by the popup's own type as the
          // diagnosis entries do.
          m_RobotResources = Resources.ResourceManager.Instance.LoadResources("DRAVEVIO.Robotics.Paint.Controller.IRC5");
        }
        return m_RobotResources;
      }
    }
  }
}
