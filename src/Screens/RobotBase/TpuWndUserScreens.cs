/*
 * Fills a menu window with screens and plug-ins loaded at startup from assemblies kept in a
 * controller folder. Initialization copies that folder to a local directory on the device, lists
 * the .dll names from the controller copy, and loads each one from the local copy. Every type
 * marked with the TpuScreen attribute is created, initialized and added as a window. Every type
 * marked with the TpuPlugin attribute is created and registered with the application. Failures are
 * logged, and initialization reports success only when at least one screen window was added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.TPU.Attributes;
using DRAVEVIO.Robotics.Paint.IO.FileServices;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{

    public class TpuWndUserScreens : TpuWndMenu
    {
        //Application RC path
        private string _path = @"%SYSTEM%/tps/PxTPU";
        
        public TpuWndUserScreens()
            : base()
        {
        }

        /// <summary>
        /// Returns false if base initialization fails, the controller folder is missing, no screen
        /// window was added, or an exception escapes the inner handlers. Plug-ins alone never make
        /// it return true.
        /// </summary>
        protected override bool TpuInitialize(DRAVEVIO.Robotics.Paint.TPU.ITpuApplication iTpuApplication, XmlNode xmlConfiguration)
        {
            try
            {
                if (!base.TpuInitialize(iTpuApplication, xmlConfiguration))
                {
                    return false;
                }

                DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller;
                List<string> fileList = new List<string>();

                int nFound = 0;//No of screens found

                controller = TpuWindowBaseRobot.GetController();
                // The path is translated before the check. A missing folder means nothing can be
                // loaded, so the method stops before creating or copying anything locally.
                if (!controller.FileServices.DirectoryExists(controller.TranslatePath(_path)))
                {
                    return false;
                }

                //Set paths depending on OS
                string directory;
                // The same string is later prefixed directly to each file name for loading, so
                // both choices end with a separator. The non-WinCE choice is relative to the
                // process working directory.
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    directory = "\\tps\\";
                }
                else
                {
                    directory = ".\\";
                }

                //Create a local file service pointing to the TP
                FileServices fileServeTP = new DRAVEVIO.Robotics.Paint.IO.FileServices.Local.LocalFileServices(directory);

                //Get the Files path and create in local file service pointing to the TP
                FileInfo remoteDirInfo = controller.FileServices.GetDirectory(controller.TranslatePath(_path));
                FileInfo localDirInfo = fileServeTP.GetDirectory("/"); 

                //Transfere files 
                FileServices.CopyFiles(remoteDirInfo, localDirInfo);
                

                //loop over all the files in the TP folder
                ICollection<FileInfo> files = controller.FileServices.GetFiles(controller.TranslatePath(_path),"");
                // Names come from the controller listing and are assumed to match the copied
                // files. The suffix test ignores case, so "Screens.DLL" is also picked up.
                foreach (FileInfo fi in files)
                {
                    if (fi.Name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                    {
                        fileList.Add(fi.Name);
                    }
                }
                
                //loop over all the .dll in TP folder
                foreach (string aFile in fileList)
                {
                    Assembly assembly;
                    Type[] types;
                    // A file that fails to load, or whose types cannot be listed, is logged and
                    // skipped. The remaining files are still processed.
                    try
                    {
                        //Load it from the TP folder the files were copied to
                        assembly = Assembly.LoadFrom(directory + aFile);
                        types = assembly.GetTypes();
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                        continue;
                    }
                    if (assembly != null)
                    {
                        //Loop over all the object in the Assembly
                        foreach (Type type in types)
                        {
                            //Get all the custom attributes from the object
                            object[] tpuScreenAttributes = type.GetCustomAttributes(typeof(TpuScreen), true);
                            // Passing true for inherit lets the attribute count when it is
                            // declared on a base class.
                            if (tpuScreenAttributes != null && tpuScreenAttributes.Length > 0)
                            {
                                try
                                {
                                    Log.Msg(Log.Severity.Informational, this.GetType().ToString() + "::TpuInititalize(...): Adding '" + type.Name + "' to user screens");
                                    // CreateInstance needs a public parameterless constructor. A
                                    // type that does not derive from TpuWindowBase gives null, is
                                    // skipped silently and is not counted.
                                    TpuWindowBase tpuWindowBase = assembly.CreateInstance(type.FullName) as TpuWindowBase;
                                    if (tpuWindowBase != null)
                                    {
                                        // Screens get the shared application and no configuration
                                        // node. Each one is initialized before it is added to the
                                        // menu.
                                        tpuWindowBase.Initialize(m_iTpuApplication, null);
                                        this.AddWindow(tpuWindowBase);
                                        nFound++;
                                    }
                                    // This continue means a type marked as a screen is never also
                                    // checked for the plug-in attribute.
                                    continue;
                                }
                                catch (Exception ex)
                                {
                                    Log.Exception(ex);
                                    continue;
                                }
                            }

                            //Get all the custom attributes from the object
                            object[] tpuPlugInAttributes = type.GetCustomAttributes(typeof(TpuPlugin), true);
                            if (tpuPlugInAttributes != null && tpuPlugInAttributes.Length > 0)
                            {
                                try
                                {
                                    Log.Msg(Log.Severity.Informational, this.GetType().ToString() + "::TpuInititalize(...): Adding '" + type.Name + "' to user plug-in");
                                    ITpuPlugIn tpuPlugIn = assembly.CreateInstance(type.FullName) as ITpuPlugIn;
                                    if (tpuPlugIn != null)
                                    {
                                        // Registered plug-ins do not increase nFound.
                                        m_iTpuApplication.AddPlugIn(tpuPlugIn);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Exception(ex);
                                }
                            }

                            
                        }
                    }
                }


                // Example: one assembly holding two plug-in types and no screen types leaves
                // nFound at 0. The method then returns false, even though both plug-ins stay
                // registered.
                if (nFound == 0)
                {
                    return false; // number of screens is zero
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            return false;
        }


        private void CopyFolder(String folder)
        {

        }


    }

}
