using System;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.UAS;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;


namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{

    /// <summary>
    /// Exposes the User Authorisation System features of the controller to the TPU application.
    /// </summary>    
    public class TpuMenuUasHookUp : TpuWindowBaseRobot, ITpuPlugIn, IMenuUas
    {
        /// <summary>
        /// Pushes the logged-in user and the grant checks of the controller's user authorisation
        /// system to the TPU application.
        /// </summary>
        private ITpuApplication _iTpuApplication;
        //
        // Summary:
        //     Gets the User
        public User User { get; private set; }

        /// <summary>
        /// Purpose : Subscribes to user and mode changes of the controller
        /// </summary>
        public TpuMenuUasHookUp()
        {
            Controller.UAS.UserChanged += new Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, User>(UAS_UserChanged);
            Controller.ModeChanged += new Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller, DRAVEVIO.Robotics.Paint.Controller.IRC5.ControllerMode, DRAVEVIO.Robotics.Paint.Controller.IRC5.AutoConditionRequest[]>(Controller_ModeChanged);
        }

        /// <summary>
        /// A mode change can alter the outcome of mode-dependent grant checks, so listeners are
        /// notified here as well.
        /// </summary>
        void Controller_ModeChanged(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller sender, DRAVEVIO.Robotics.Paint.Controller.IRC5.ControllerMode value1, DRAVEVIO.Robotics.Paint.Controller.IRC5.AutoConditionRequest[] value2)
        {
            if (Changed != null)
            {
                Changed(this);
            }
        }

        /// <summary>
        /// Purpose : Called when there is a change in the UAS User
        /// </summary>
        /// <param name="sender">the controller</param>
        /// <param name="value">the user</param>
        void UAS_UserChanged(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller sender, User value)
        {
            User = value;
            if (Changed != null)
            {
                Changed(this);
            }
        }

        /// <summary>
        /// Check if the user in UAS has given grant
        /// </summary>
        /// <param name="name">the grant to be checked</param>
        /// <returns> 
        /// returns true if the grant is null or empty
        /// else returns the result of  Controller.UAS.CheckUserGrant
        /// </returns>
        public bool CheckIfUserHasGrant(string name)
        {
            if (string.IsNullOrEmpty(name))
                return true;
            return Controller.UAS.CheckUserGrant(name);
        }

        public bool CheckIfUserHasGrant(string name, string mode)
        {
            if (string.IsNullOrEmpty(name))
                return true;
            // A grant tied to "Automatic" mode counts as given whenever the controller is not in
            // Auto mode.
            if(!string.IsNullOrEmpty(mode) && mode.Equals("Automatic", StringComparison.OrdinalIgnoreCase) && this.Controller.Mode != DRAVEVIO.Robotics.Paint.Controller.IRC5.ControllerMode.Auto)
                return true;
            return Controller.UAS.CheckUserGrant(name);
        }



        public void Initialize(ITpuApplication iTpuApplication)
        {
            _iTpuApplication = iTpuApplication;
            // Registers this object as the application's authorisation source.
            _iTpuApplication.SetMenuUas(this);
        }

        public event Handler<IMenuUas> Changed;
    }
}
