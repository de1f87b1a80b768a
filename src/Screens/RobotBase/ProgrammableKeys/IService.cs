/*
 * Defines an object that is set up from an application, a shortcut and an XML element, then told
 * of key presses and releases.
 */
using System.Xml;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase.ProgrammableKeys
{
    public interface IService
    {
        bool Initialize(ITpuApplication iTpuApplication, TpuShortcut tpuShortcut, XmlElement xmlElement);
        void OnKeyDown();
        void OnKeyUp();
    }
}
