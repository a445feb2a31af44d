/*
 * A RobotStudio add-in that hooks a ribbon button so that clicking it inserts a Virtual
 * SmartGripper smart component into the open station. AddinMain attaches the button's handlers. On
 * execute, the installed package folder is found by probing several install roots, and the last
 * valid folder is cached in a static field. A free numbered name is then chosen from the existing
 * components that carry a marker property, and the library file is loaded and renamed. Failures
 * are reported only as RobotStudio log messages and leave the station unchanged.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Virtual_SmartGripper_AddIn
{

    /// <summary>
    /// Each subpath ends with a directory separator, so the fragments can be joined by plain string
    /// concatenation onto a root that already ends with a separator.
    /// </summary>
    internal static class Constants
    {

        // Loading Project Content String
        public const string STR_SC_NAME = "SC_SmartGripper";
        public const string STR_PACKAGE_NAME = "Virtual_SmartGripper-2.0";
        /// <summary>
        /// Relative to the package root; the execute handler appends it to the root returned by
        /// Get_DirPathOf_ProjectContent, giving
        /// root\RobotStudio\LibraryComponents\SC_SmartGripper.rslib.
        /// </summary>
        public static readonly string STR_SUBPATH_LibComponents = "RobotStudio" + Path.DirectorySeparatorChar + "LibraryComponents" + Path.DirectorySeparatorChar;
        public static readonly string STR_SUBPATH_AddIn = "RobotStudio" + Path.DirectorySeparatorChar + "Add-In" + Path.DirectorySeparatorChar;
        public static readonly string STR_SUBPATH_Mechanism = "Mechanism" + Path.DirectorySeparatorChar;
        public static readonly string STR_SUBPATH_CAD = "CAD" + Path.DirectorySeparatorChar;

    }

    public class SmartGripperAddIn
    {

        #region-------------->> Text for msgbox

        /// <summary>
        /// Logs at Information severity, prefixing the given text with a fixed status label.
        /// </summary>
        private static void SG_msg_info_Status(string str_Status)
        {

            Logger.AddMessage(new LogMessage(@"Virtual SmartGripper-> Actual Status " + str_Status, "Virtual SmartGripper", "", LogMessageSeverity.Information));

        }

        /// <summary>
        /// Called when the ribbon button cannot be resolved; no severity is passed, so LogMessage's
        /// default applies.
        /// </summary>
        private static void SG_msg_warning_LoadingFailed(string str_button_ID)
        {

            Logger.AddMessage(new LogMessage("Virtual SmartGripper: --> Failed to get button from ID: " + str_button_ID, "Virtual SmartGripper", ""));

        }

        /// <summary>
        /// The Appdata location is shown only as a partial hint, while the ProgramFiles location is
        /// expanded to this machine's real ProgramFiles folder.
        /// </summary>
        private static void SG_msg_warning_ContentNotFound(string scName, string str_SubPathIn_Appdata, string str_SubPathIn_ProgramFiles)
        {
            Logger.AddMessage(new LogMessage(scName + ": --> Project content could not be found", scName,
                                               @"Pleae install the Virtual SmartGripper in: --> (recommeded)Appdata/..../" + str_SubPathIn_Appdata +
                                               @" OR -->" + Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + Path.DirectorySeparatorChar + str_SubPathIn_ProgramFiles, LogMessageSeverity.Information));
        }

        private static void SG_msg_warning_No_ActiveStation()
        {
            Logger.AddMessage(new LogMessage("Virtual SmartGripper: --> No Active Station, cannot add Virtual SmartGripper", "Virtual SmartGripper", "Please open a Station before you add a Virtual SmartGripper."));
        }
        #endregion


        /// <summary>
        /// Holds the last root that passed validation, without a trailing separator; it starts
        /// empty, and Directory.Exists("") is false, so the first call always searches.
        /// </summary>
        private static string str_DirPathOf_ProjectContent = "";
        /// <summary>
        /// Returns the package root with a trailing separator, or "" if none is found. A root is
        /// accepted only if it has both RobotStudio\Add-In\Mechanism and RobotStudio\Add-In\CAD.
        /// Candidates are tried in order: cached, LocalApplicationData, ApplicationData,
        /// ProgramFiles, CommonApplicationData. Each later candidate replaces the previous one only
        /// if that one failed.
        /// </summary>
        private static string Get_DirPathOf_ProjectContent()
        {

            string str_DirPath;
            string str_SubPath_Mechanism, str_SubPath_CAD;

            // A leading separator is needed because candidate roots have none at the end, e.g.
            // root + "\RobotStudio\Add-In\Mechanism\".
            str_SubPath_Mechanism = Path.DirectorySeparatorChar + Constants.STR_SUBPATH_AddIn + Constants.STR_SUBPATH_Mechanism;
            str_SubPath_CAD = Path.DirectorySeparatorChar + Constants.STR_SUBPATH_AddIn + Constants.STR_SUBPATH_CAD;

            // --> let's first check if the last location is still valid!!
            str_DirPath = str_DirPathOf_ProjectContent;
            // The cached root is checked again on every click, so a package moved or deleted since
            // the last insert triggers a fresh search instead of a failed load.
            if ((Directory.Exists(str_DirPath) == false)
                || (Directory.Exists(str_DirPath + str_SubPath_Mechanism) == false)
                || (Directory.Exists(str_DirPath + str_SubPath_CAD) == false))
            {

                // -->check in Appdata/ApplicationData
                Version v = RobotStudioAPI.Version;
                // The major version is padded to two digits after "20"; for example, Major 23
                // gives "RobotStudio 2023" and Major 7 gives "RobotStudio 2007".
                string str_SubPathOut_RS2020 = "RobotStudio 20" + String.Format("{0:00}", v.Major);
                string str_SubPathOut_Appdata = "ABB" + Path.DirectorySeparatorChar + "DistributionPackages" + Path.DirectorySeparatorChar;
                // Produces ProgramFiles\ABB\RobotStudio 20xx\Bin\Addins\ once joined with the
                // ProgramFiles folder and the package name.
                string str_SubPathOut_Programfiles = "ABB" + Path.DirectorySeparatorChar +
                                                               str_SubPathOut_RS2020 +
                                                               Path.DirectorySeparatorChar + "Bin" + Path.DirectorySeparatorChar +
                                                               "Addins" + Path.DirectorySeparatorChar;

                //--> Appdata / LocalAppData is preferred, as it can be modified by non-Admin-Users
                str_DirPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar
                                                                        + str_SubPathOut_Appdata + Constants.STR_PACKAGE_NAME;
                if ((Directory.Exists(str_DirPath) == false)
                    || (Directory.Exists(str_DirPath + str_SubPath_Mechanism) == false)
                    || (Directory.Exists(str_DirPath + str_SubPath_CAD) == false))
                {

                    // --> otherwise check in appdata/roaming (system drive)
                    str_DirPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar
                                                                        + str_SubPathOut_Appdata + Constants.STR_PACKAGE_NAME;


                }

                if ((Directory.Exists(str_DirPath) == false)
                    || (Directory.Exists(str_DirPath + str_SubPath_Mechanism) == false)
                    || (Directory.Exists(str_DirPath + str_SubPath_CAD) == false))
                {

                    // --> otherwise check in ProgarmFiles
                    str_DirPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + Path.DirectorySeparatorChar
                                                                        + str_SubPathOut_Programfiles + Constants.STR_PACKAGE_NAME;

                }

                if ((Directory.Exists(str_DirPath) == false)
                   || (Directory.Exists(str_DirPath + str_SubPath_Mechanism) == false)
                   || (Directory.Exists(str_DirPath + str_SubPath_CAD) == false))
                {

                    // --> otherwise check in commonapplicationdata
                    str_DirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar
                                                                        + str_SubPathOut_Appdata + Constants.STR_PACKAGE_NAME;

                }


                // All four roots failed. The cache is left as it was, so the next click probes
                // again from the start.
                if ((Directory.Exists(str_DirPath) == false)
                    || (Directory.Exists(str_DirPath + str_SubPath_Mechanism) == false)
                    || (Directory.Exists(str_DirPath + str_SubPath_CAD) == false))
                {

                    SG_msg_warning_ContentNotFound("Virtual SmartGripper", str_SubPathOut_Appdata, str_SubPathOut_Programfiles);
                    return "";//<-- exit

                }

            }

            // Dir HAS been found
            str_DirPathOf_ProjectContent = str_DirPath;

            // The separator is added only to the returned value, leaving the cached root in the
            // same form it is tested in.
            return str_DirPathOf_ProjectContent + Path.DirectorySeparatorChar;

        }

        /// <summary>
        /// Entry point; only the start button's ID is registered.
        /// </summary>
        public static void AddinMain()
        {
            RegisterCommand(@"Virtual_SmartGripper_AddIn.StartButton");
        }

        private static void RegisterCommand(string id)
        {
            // If no button has this ID, a warning is logged and no handlers are attached, so
            // clicking does nothing.
            CommandBarButton cb = CommandBarButton.FromID(id);
            if (cb != null)
            {
                cb.UpdateCommandUI += new UpdateCommandUIEventHandler(button_UpdateCommandUI);
                cb.ExecuteCommand += new ExecuteCommandEventHandler(button_ExecuteCommand);
            }
            else
            {
                SG_msg_warning_LoadingFailed(id);
            }
        }

        /// <summary>
        /// Keeps the start button always enabled, even with no station open; the station check is
        /// deferred to the execute handler. Other IDs are left as they are.
        /// </summary>
        private static void button_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {

            switch (e.Id)
            {
                case @"Virtual_SmartGripper_AddIn.StartButton":

                    e.Enabled = true;
                    break;

            }

        }

        private static void button_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {

            switch (e.Id)
            {
                case @"Virtual_SmartGripper_AddIn.StartButton":

                    // The as cast yields null when no project is open or the active project is not
                    // a Station.
                    Station station = Project.ActiveProject as Station;
                    if (station != null)
                    {

                        // The package is located before anything in the station changes, so a
                        // missing installation aborts with only the log message.
                        string str_DirPath = Get_DirPathOf_ProjectContent();
                        if (str_DirPath == "")
                        {
                            return;//<-- exit
                        }

                        List<string> names = new List<string>();

                        GraphicComponentCollection components = station.GraphicComponents;
                        if (components != null)
                        {
                            // Exact type equality skips subclasses of SmartComponent, and only the
                            // station's GraphicComponents collection is scanned.
                            IEnumerable<GraphicComponent> graComs = from c in components where c.GetType().Equals(typeof(SmartComponent)) select c;
                            if (graComs != null)
                            {

                                List<SmartComponent> graCom_SCs = new List<SmartComponent>();

                                foreach (var c in graComs)
                                {
                                    var s = c as SmartComponent;
                                    graCom_SCs.Add(s);
                                }

                                if (graCom_SCs.Count > 0)
                                {
                                    SmartComponent[] SCs = graCom_SCs.ToArray();
                                    if (SCs != null)
                                    {
                                        for (int i = 0; i < SCs.Length; i++)
                                        {


                                            // Only components tagged with this property and marker
                                            // value count as existing grippers. An untagged
                                            // component already named SC_SmartGripper_1 does not
                                            // block that name.
                                            if (SCs[i].Properties.Contains("Unique_Id_SC_SmartGripper") == true)
                                            {
                                                if (SCs[i].Properties["Unique_Id_SC_SmartGripper"].Value.ToString() == "Flow_112358132134")
                                                {
                                                    names.Add(SCs[i].Name);
                                                }

                                            }

                                        }

                                    }

                                }

                            }

                        }

                        string str_SC_Name = "";

                        if (names.Count > 0)
                        {

                            string[] name_Strings = names.ToArray();
                            if (name_Strings != null)
                            {
                                // Picks the lowest positive suffix not yet used. With n tagged
                                // names, the n+1 candidates cannot all be taken, so one is always
                                // found. For example, {SC_SmartGripper_1, SC_SmartGripper_3} gives
                                // i=1 taken, i=2 free, so the name is SC_SmartGripper_2.
                                for (int i = 1; i <= (name_Strings.Length + 1); i++)
                                {

                                    if (Array.IndexOf(name_Strings, Constants.STR_SC_NAME + "_" + i) < 0)
                                    {
                                        str_SC_Name = Constants.STR_SC_NAME + "_" + i;
                                        break;

                                    }
                                }

                            }

                        }

                        // The name is still empty only when no tagged gripper exists, so numbering
                        // starts at 1.
                        if (str_SC_Name == "")
                        {
                            str_SC_Name = Constants.STR_SC_NAME + "_1";
                        }

                        // str_DirPath already ends with a separator, so the constants are appended
                        // directly.
                        GraphicComponent SC_Gripper = station.GraphicComponents.AddLibraryComponent(str_DirPath + Constants.STR_SUBPATH_LibComponents + Constants.STR_SC_NAME + ".rslib");
                        if (SC_Gripper == null)
                        {

                            SG_msg_info_Status("SC_SmartGripper didn't load successfully (is null)");
                            return;

                        }

                        // The loaded component keeps the library's own name until this rename.
                        SC_Gripper.Name = str_SC_Name;

                    }
                    else
                    {

                        // Reached when no Station is active; only a warning is logged.
                        SG_msg_warning_No_ActiveStation();

                    }

                    break;
            }

        }
    }
}
