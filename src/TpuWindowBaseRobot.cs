namespace DRAVEVIO.Robotics.Paint.TPU
{
    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;
    using DRAVEVIO.Robotics.Paint.Resources;
    using System;
    using System.Xml;

    /// <summary>
    /// Base for pendant screens that talk to the robot controller; every screen shares the one
    /// controller held by the static Controller class.
    /// </summary>
    public class TpuWindowBaseRobot : TpuWindowBase
    {
        private static Resources m_RobotResources;
        private static Resources m_RobReturnCodesResources;

        public static Resources RobotResources
        {
            get
            {
                // Loaded once on first use and cached for the process; the null check is not
                // locked, so two threads may both load it.
                if (m_RobotResources == null)
                {
                    m_RobotResources = DRAVEVIO.Robotics.Paint.Resources.ResourceManager.Instance.LoadResources("DRAVEVIO.Robotics.Paint.Controller.IRC5");
                }
                return m_RobotResources;
            }
        }

        private static Resources RobReturnCodesResources
        {
            get
            {
                // Same lazy caching as RobotResources, for the table that maps return codes to
                // message text.
                if (m_RobReturnCodesResources == null)
                {
                    m_RobReturnCodesResources = DRAVEVIO.Robotics.Paint.Resources.ResourceManager.Instance.LoadResources("DRAVEVIO.Robotics.Paint.Controller.IRC5.RobReturnCodes");
                }
                return m_RobReturnCodesResources;
            }
        }

        /// <summary>
        /// Gets the standard controller instance to be used.
        /// If this is the first time this plug in requests for a controller, it will be created and connected to the hard coded host (obsolete).
        /// If this is not the first time, the controller instance allocated last time will be used.
        /// When the controller is being connected, trace statements will be delivered to the TpuStartup form.
        /// </summary>
        /// <param name="trace"></param>
        public static DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller GetController(System.Action<string> trace)
        {
            // Forwards to the shared controller, so the trace delegate only sees messages if this
            // call is the one that creates and connects it.
            return DRAVEVIO.Robotics.Paint.TPU.Controller.GetController(
                (text) =>
                  {
                      trace(text);
                  });
        }

        /// <summary>
        /// Gets the standard controller instance to be used.
        /// If this is the first time this plug in requests for a controller, it will be created and connected to the hard coded host (obsolete).
        /// If this is not the first time, the controller instance allocated last time will be used.
        /// </summary>
        public static DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller GetController()
        {
            return DRAVEVIO.Robotics.Paint.TPU.Controller.GetController();
        }


        /// <summary>
        /// Shortcut to get the controller object
        /// </summary>
        protected DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller Controller
        {
            // Each access goes through the shared lock, but after the first connect it just
            // returns the cached instance.
            get
            {
                return DRAVEVIO.Robotics.Paint.TPU.TpuWindowBaseRobot.GetController(
                    (text) =>
                        {
                            // Trace is dropped while the application or its startup form is not
                            // yet there.
                            if (TpuApplication != null && TpuApplication.TpuStartup != null)
                                TpuApplication.TpuStartup.Trace(text);
                        });
            }
        }

        public TpuWindowBaseRobot()
        {
        }

        protected override bool TpuInitialize(ITpuApplication iTpuApplication, XmlNode xmlConfiguration)
        {
            if (base.TpuInitialize(iTpuApplication, xmlConfiguration) == false)
            {
                return false;
            }

            return true;
        }

        public static string FormatRobReturnCode(uint hr)
        {
            // Resource keys are lower-case hex with a "0x" prefix, no padding: 0x48000 becomes
            // "0x48000".
            return RobReturnCodesResources.GetString("0x" + hr.ToString("x"));
        }

        protected void TpuShowRobReturnCode(uint hr)
        {
            // This code is swallowed so a stopped program does not raise an error popup.
            if (hr == 0x00048000)
                return; //RAPID_ERR_PROGRAM_NOT_EXECUTING
            TpuShowMessage(FormatRobReturnCode(hr), enumIndicatorType.Error);
        }

        protected DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid.Task ActiveTask
        {
            get
            {
                // Uses the task bound to the mechanical unit being jogged; an empty task name
                // means no binding.
                MechanicalUnit mu;
                mu = this.Controller.Motion.GetMechanicalUnit(this.Controller.Motion.Jogging.MechanicalUnit);
                if (mu.Task.Length > 0)
                {
                    return this.Controller.Rapid.GetTask(mu.Task);
                }
                else
                {
                    // Falls back to the first task with motion, in the order Tasks lists them;
                    // null if none has motion.
                    foreach (DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid.Task task in this.Controller.Rapid.Tasks)
                    {
                        if (task.Motion)
                        {
                            return task;
                        }
                    }
                }
                return null;
            }
        }


    }
} //namespace DRAVEVIO.Robotics.Paint.TPU
