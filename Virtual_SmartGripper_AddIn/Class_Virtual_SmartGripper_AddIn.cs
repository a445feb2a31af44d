/*
 * Implements a RobotStudio add-in whose single ribbon button adds a SmartGripper smart component
 * to the open station under a numbered name not already in use. AddinMain attaches the button's
 * UI-update and execute handlers, and all work happens when the button is clicked. The execute
 * handler needs an active station, then finds the add-in's content folder next to the assembly,
 * then collects the names of existing gripper components marked by a fixed property value. It then
 * picks the lowest free number, loads the library file and renames the new component. The static
 * logging helpers report each failure to the RobotStudio output window.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Virtual_SmartGripper_AddIn
{
    public class Class_Virtual_SmartGripper_AddIn
    {
        /// <summary>
        /// Although named as info, this message is logged at Warning severity like the other
        /// helpers.
        /// </summary>
        private static void SG_msg_info_Status(string str_Status)
        {
            Logger.AddMessage(new LogMessage(
                "Virtual SmartGripper-> Actual Status " + str_Status,
                "Virtual SmartGripper",
                "",
                LogMessageSeverity.Warning
                ));
        }
        private static void SG_msg_warning_LoadingFailed(string str_button_ID)
        {
            Logger.AddMessage(new LogMessage(
                "Virtual SmartGripper: --> Failed to get button from ID: " + str_button_ID, 
                "Virtual SmartGripper",
                "",
                LogMessageSeverity.Warning
                ));
        }
        private static void SG_msg_warning_ContentNotFound(string scName, string str_path)
        {
            Logger.AddMessage(new LogMessage(scName + ": --> Project content could not be found", scName, "Please reinstall the AddIn, or report this error if it consits. Installation Path: " + str_path, LogMessageSeverity.Warning));
        }
        private static void SG_msg_warning_No_ActiveStation()
        {
            Logger.AddMessage(new LogMessage(
                "Virtual SmartGripper: --> No Active Station, cannot add Virtual SmartGripper",
                "Virtual SmartGripper",
                "Please open a Station before you add a Virtual SmartGripper.",
                LogMessageSeverity.Warning
                ));
        }
        /// <summary>
        /// Returns an empty string when content is missing, which callers must treat as the failure
        /// signal. On success it returns the folder with a trailing separator, so subpath constants
        /// can be appended directly.
        /// </summary>
        private static string Get_DirPathOf_ProjectContent()
        {
            string addinContentDir = null;
            string str_subpathMechanism = Path.DirectorySeparatorChar + Constants.STR_SUBPATH_AddIn + Constants.STR_SUBPATH_Mechanism;
            string str_subpathCAD = Path.DirectorySeparatorChar + Constants.STR_SUBPATH_AddIn + Constants.STR_SUBPATH_CAD;

            // The content root is two folders above the folder holding this assembly, and
            // GetFullPath resolves the ".." segments into a plain absolute path.
            addinContentDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "..", ".."));
            // The subpaths carry a leading separator because addinContentDir has none yet. The
            // check requires the root and both subfolders to exist.
            if (!Directory.Exists(addinContentDir) || !Directory.Exists(addinContentDir + str_subpathMechanism) || !Directory.Exists(addinContentDir + str_subpathCAD))
            {
                SG_msg_warning_ContentNotFound("Virtual_SmartGripper_AddIn", addinContentDir);
                return "";
            }

            return addinContentDir + Path.DirectorySeparatorChar;
        }
        /// <summary>
        /// Entry point for the add-in: loads its own assembly into the current AppDomain, then
        /// wires the button by its ID.
        /// </summary>
        public static void AddinMain()
        {
            AppDomain.CurrentDomain.Load(Assembly.GetExecutingAssembly().FullName);
            RegisterCommand("Virtual_SmartGripper_AddIn.StartButton");
        }

        private static void RegisterCommand(string id)
        {
            // If the ID does not match a button defined for the add-in, FromID gives null, no
            // handlers are attached and only a warning is logged.
            CommandBarButton btn = CommandBarButton.FromID(id);
            if (btn != null)
            {
                btn.UpdateCommandUI += new UpdateCommandUIEventHandler(button_UpdateCommandUI);
                btn.ExecuteCommand += new ExecuteCommandEventHandler(button_ExecuteCommand);
            }
            else
            {
                SG_msg_warning_LoadingFailed(id);
            }
        }

        /// <summary>
        /// The button is kept enabled even without a station, because the execute handler reports
        /// that case itself.
        /// </summary>
        private static void button_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            switch (e.Id)
            {
                case "Virtual_SmartGripper_AddIn.StartButton":
                    e.Enabled = true;
                    break;
            }

        }

        private static void button_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            switch (e.Id)
            {
                case "Virtual_SmartGripper_AddIn.StartButton":
                    // Get Content path
                    Station activeStation = Project.ActiveProject as Station;
                    if (activeStation != null)
                    {
                        // The helper has already logged a warning when it returns an empty string,
                        // so the handler just stops.
                        string contentDirPath = Get_DirPathOf_ProjectContent();
                        if (contentDirPath == "")
                            return;


                        List<string> list_ids_SC_SmartGripper = new List<string>();

                        GraphicComponentCollection components = activeStation.GraphicComponents;
                        if (components != null)
                        {
                            // The exact type comparison skips subclasses of SmartComponent, so
                            // only plain smart components are examined.
                            var q = components.Where(c => c.GetType().Equals(typeof(SmartComponent)));
                            if (q != null)
                            {
                                List<SmartComponent> list_SmartComponent = new List<SmartComponent>();

                                SmartComponent comp;
                                foreach (var single_element in q)
                                {
                                    comp = single_element as SmartComponent;
                                    list_SmartComponent.Add(comp);
                                }

                                if (list_SmartComponent.Count > 0)
                                {
                                    SmartComponent[] arry_SmartComponent = list_SmartComponent.ToArray();
                                    
                                    for (int i = 0; i < arry_SmartComponent.Length; i++)
                                    {
                                        // Contains is checked first so that components without the
                                        // marker property are never indexed by it.
                                        if (arry_SmartComponent[i].Properties.Contains("Unique_Id_SC_SmartGripper"))
                                        {
                                            if (arry_SmartComponent[i].Properties["Unique_Id_SC_SmartGripper"].Value.ToString() == "Flow_112358132134")
                                            {
                                                // The component's current Name is recorded, not the
                                                // property, so numbering follows names as they are
                                                // now in the station.
                                                list_ids_SC_SmartGripper.Add(arry_SmartComponent[i].Name);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Get unused ID_SC
                        string str_newID = "";
                        if (list_ids_SC_SmartGripper.Count > 0)
                        {
                            string[] ids_existing = list_ids_SC_SmartGripper.ToArray();
                            if (ids_existing != null)
                            {
                                // With n recorded names, at most n of the candidates 1..n+1 can be
                                // taken, so a free one is always found. For example, names
                                // SC_SmartGripper_1 and SC_SmartGripper_3 give n=2, i=1 is taken,
                                // i=2 is free, so the result is SC_SmartGripper_2.
                                for (int i = 1; i <= ids_existing.Length + 1; i++)// loop will break at lowest, not used Id, and will at worst run once more than total amount of Smartcomponents
                                {
                                    int index = Array.IndexOf(ids_existing, "SC_SmartGripper_" + i);
                                    if (index < 0)
                                    {
                                        str_newID = "SC_SmartGripper_" + i;
                                        break;
                                    }
                                }
                            }
                        }
                        // This branch is reached whenever no marked gripper exists, since the
                        // search above is skipped on an empty list, which yields
                        // SC_SmartGripper_1.
                        if (str_newID == "") {//fallback if catch in for loop fails.. should not happen
                            str_newID = "SC_SmartGripper_1";
                        }

                        // Add Smartcomponent "SC_SmartGripper".
                        SmartComponent newSmartComponentVirtualSmartGripper = activeStation.GraphicComponents.AddLibraryComponent(contentDirPath + Constants.STR_SUBPATH_LibComponents + "SC_SmartGripper.rslib") as SmartComponent;
                  
                        // The "as" cast yields null both when loading fails and when the library's
                        // root is not a SmartComponent.
                        if (newSmartComponentVirtualSmartGripper == null)
                        {
                            SG_msg_info_Status("SC_SmartGripper didn't load successfully (is null)");
                            return;
                        }
                        // The name is set only after a successful load. A marked gripper later
                        // renamed away from this pattern frees its number for reuse.
                        newSmartComponentVirtualSmartGripper.Name = str_newID;
                    }
                    else
                    {
                        SG_msg_warning_No_ActiveStation();
                    }

                    break;
            }

        }


    }
}
