/*
 * Names five output actions; the values follow declaration order, so Toggle is zero and the enum's
 * default.
 */
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.ProgrammableKeys.Providers
{
    public enum OutputAction
    {
        Toggle,
        Set,
        Reset,
        PressRelease,
        Pulse
    }
}
