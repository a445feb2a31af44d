using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.API.Internal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;

namespace SC_SmartGripper
{
    public class CodeBehind : SmartComponentCodeBehind
    {
        #region STATICVARS

        private static int i_LoadingAmount = 0;
        private static string str_DirPathOf_ProjectContent_LOCAL = "";
        private static int Amount_SavingStarted = 0;
        private static readonly object lockMechs_SetAllJointValues = new object();
        // Save and undo/redo handlers of each SmartComponent, replaced on each (re)initialization.
        private static readonly Dictionary<SmartComponent, EventHandler[]> dict_ProjectHandlers = new Dictionary<SmartComponent, EventHandler[]>();

        #endregion STATICVARS

        #region CONSTANTS

        private const int UpdateTime_Loading = 200;

        #endregion CONSTANTS

        #region CONST_STATIC

        public CodeBehind() : base() { }

        #endregion CONST_STATIC

        #region WARNING_HANDLING

        /// <summary>
        /// Method for Warning output information, if RoutineName AssemblyName inclusive AssemblyLocation was not found
        /// </summary>
        /// <param name="scName"></param>
        private static void SG_msg_warning_AddInAssemblyNotFound(string scName)
        {
            Logger.AddMessage(
                new LogMessage(
                    scName + ": -> Virtual_SmartGripper_AddIn could not be found", scName, 
                    "Reinstall the Project, if not successfull, please report this Issue.", 
                    LogMessageSeverity.Warning)
                );
        }

        /// <summary>
        /// Method for Warning output information, if ProjectContent physical Files/Folder could not been found
        /// </summary>
        /// <param name="scName"></param>
        private static void SG_msg_warning_ContentNotFound(string scName)
        {
            Logger.AddMessage(
                new LogMessage(
                    scName + ": -> Project content could not be found", scName, 
                    "Reinstall the Project, if not successfull, please report this Issue.", 
                    LogMessageSeverity.Warning)
                );
        }

        /// <summary>
        /// Method for Warning output information, if Rapid Code was updated
        /// </summary>
        private static void SG_msg_warning_ReplacedRapidModule(string path)
        {
            Logger.AddMessage(
                new LogMessage("Virtual SmartGripper -> Updating Rapid Code at: " + path, "Virtual SmartGripper", "", LogMessageSeverity.Warning)
                );
        }

        /// <summary>
        /// Method for Error output information, if the Rapid Code could not been updated
        /// </summary>
        /// <param name="path"></param>
        private static void SG_msg_Error_ReplacedRapidModule(string path)
        {
            Logger.AddMessage(
                new LogMessage("Virtual SmartGripper -> Failed to update Rapid Code at: " + path, "Virtual SmartGripper", "", LogMessageSeverity.Error)
                );
        }

        #endregion WARNING_HANDLING

        #region FILE_HANDLING

        /// <summary>
        /// Method for getting Assembly by Name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static Assembly GetAssemblyByName(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().
            SingleOrDefault(assembly => assembly.GetName().Name == name);
        }

        /// <summary>
        /// Method to get the Location of the assembly Virtual_SmartGripper_AddIn, 
        /// to get DirectoryName with ProjectContent files from where the Assembly assessed.
        /// Return empty string if nothing found, if found returns the directory path with a trailing separator,
        /// checked against the sub paths str_SubPath_Mechanism and str_SubPath_CAD.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        private static string Get_DirPathOf_ProjectContent(SmartComponent component)
        {
            string str_DirectoryNamePath = "";
            string str_SubPath_Mechanism = Path.DirectorySeparatorChar + Constants.STR_SUBPATH_AddIn + Constants.STR_SUBPATH_Mechanism;
            string str_SubPath_CAD = Path.DirectorySeparatorChar + Constants.STR_SUBPATH_AddIn + Constants.STR_SUBPATH_CAD;
            string AddInName = "Virtual_SmartGripper_AddIn";
            Assembly objAssembly = GetAssemblyByName(AddInName);
            Assembly objAssembly_DEV = GetAssemblyByName("SC_SmartGripper");
            if (objAssembly != null)
            {
                // deduct from path of Addin the path for the project content
                str_DirectoryNamePath = objAssembly.Location;
                if (str_DirectoryNamePath != "")
                {
                    // The content root is two folders above the add-in assembly.
                    str_DirectoryNamePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(str_DirectoryNamePath), "..", ".."));
                }
            }
            else
            {
                try
                {
                    // Load Assembly.
                    AppDomain.CurrentDomain.Load("Virtual_SmartGripper_AddIn, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
                }
                catch
                {
                    SG_msg_warning_AddInAssemblyNotFound(component.Name);
                }

                // Get Assembly by Name again.
                objAssembly = GetAssemblyByName(AddInName);
                if (objAssembly != null)
                {
                    // deduct from path of Addin the path for the project content
                    str_DirectoryNamePath = objAssembly.Location;
                    if (str_DirectoryNamePath != "")
                    {
                        str_DirectoryNamePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(str_DirectoryNamePath), "..", ".."));
                    }
                }
            }
            // If the add-in path does not contain both library subfolders, the SC_SmartGripper
            // assembly folder is tried instead.
            if (
                !Directory.Exists(str_DirectoryNamePath) || 
                !(Directory.Exists(str_DirectoryNamePath + str_SubPath_Mechanism) && Directory.Exists(str_DirectoryNamePath + str_SubPath_CAD))
                )
            {
                if (objAssembly_DEV != null)
                {
                    // deduct from path of Addin the path for the project content
                    str_DirectoryNamePath = objAssembly_DEV.Location;
                    if (str_DirectoryNamePath != "")
                    {
                        str_DirectoryNamePath = Path.GetFullPath(Path.GetDirectoryName(str_DirectoryNamePath));

                        if (Directory.Exists(str_DirectoryNamePath) && (Directory.Exists(str_DirectoryNamePath + str_SubPath_Mechanism) && Directory.Exists(str_DirectoryNamePath + str_SubPath_CAD)))
                        {
                            Logger.AddMessage(
                                new LogMessage(component.Name + "-> Using Content from DEV folder.", LogMessageSeverity.Warning)
                                );
                        }
                    }
                }
            }
            // An empty return tells SC_Initialization to stop before loading anything.
            if (!Directory.Exists(str_DirectoryNamePath) || !(Directory.Exists(str_DirectoryNamePath + str_SubPath_Mechanism) && Directory.Exists(str_DirectoryNamePath + str_SubPath_CAD)))
            {
                SG_msg_warning_ContentNotFound(component.Name);
                return "";
            }
            return str_DirectoryNamePath + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Called only within the initialization of the SmartComponent.
        /// </summary>
        /// <param name="path_location_dir"></param>
        private static void Update_SG_RapidVersion(string path_location_dir)
        {
            string[] strArry_filesToSync = new string[] { "HandDriver.sys", "Hand_EIO.cfg", "Hand_MMC.cfg", "Hand_EIO_2.cfg" };
            string str_SAY_path_src = path_location_dir + "SAY" + Path.DirectorySeparatorChar;
            string str_DAY_path_src = path_location_dir + "DAY" + Path.DirectorySeparatorChar;
            string str_DAY_path_dst = Path.DirectorySeparatorChar + "options" + Path.DirectorySeparatorChar + "SmartGripper";
            string str_DAY_path_SysFolder_DirTo = Path.DirectorySeparatorChar + "config" + Path.DirectorySeparatorChar;
            string str_DAY_path_RapidFolder_DirTo = Path.DirectorySeparatorChar + "rapid" + Path.DirectorySeparatorChar;
            string str_DAY_path_LocalLow_RapidFolder_DirTo = Path.DirectorySeparatorChar + "RAPID" + Path.DirectorySeparatorChar;
            string strSubPath_COMMON_BIN = Path.DirectorySeparatorChar + "ABB" + Path.DirectorySeparatorChar + "RobotWare" + Path.DirectorySeparatorChar;
            string pathLocalLow = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + strSubPath_COMMON_BIN;
            if (!Directory.Exists(pathLocalLow))
            {
                pathLocalLow = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + strSubPath_COMMON_BIN;
            }
            if (!Directory.Exists(pathLocalLow))
            {
                return;
            }
            DirectoryInfo[] DirInfoArry_RobotWare_VersionFolder = new DirectoryInfo(pathLocalLow).GetDirectories();
            string[] strArry_RobotWare_VersionFolder = new string[DirInfoArry_RobotWare_VersionFolder.Length];

            for (int idx_RobotWare_VersionFolder = 0; idx_RobotWare_VersionFolder < DirInfoArry_RobotWare_VersionFolder.Length; idx_RobotWare_VersionFolder++)
            {
                strArry_RobotWare_VersionFolder[idx_RobotWare_VersionFolder] = DirInfoArry_RobotWare_VersionFolder[idx_RobotWare_VersionFolder].Name;
            }

            // Folders are processed in sorted name order.
            Array.Sort(strArry_RobotWare_VersionFolder);




            foreach (string str_RobotWare_VersionFolder in strArry_RobotWare_VersionFolder)
            {
                string str_DAY_path_dst_CompleteFolder_File;

                if (str_RobotWare_VersionFolder.StartsWith("RobotControl_"))
                {

                    // Get path to RobotWare version for RW6
                    str_DAY_path_dst_CompleteFolder_File = pathLocalLow + str_RobotWare_VersionFolder + str_DAY_path_dst;
                    // Check folder content, update if required
                    if (Directory.Exists(str_DAY_path_dst_CompleteFolder_File) && !File.ReadLines(str_SAY_path_src + strArry_filesToSync[0]).SequenceEqual(File.ReadLines(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_RapidFolder_DirTo + strArry_filesToSync[0])))
                    {
                        SG_msg_warning_ReplacedRapidModule(str_DAY_path_dst_CompleteFolder_File);
                        try
                        {
                            // The fourth file is deleted when it exists and is never copied back.
                            if (File.Exists(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[3]))
                            {
                                File.SetAttributes(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[3], FileAttributes.Normal);
                                File.Delete(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[3]);
                            }

                            // Read-only flags are cleared first, so Delete and Copy do not fail on
                            // protected files.
                            File.SetAttributes(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_RapidFolder_DirTo + strArry_filesToSync[0], FileAttributes.Normal);
                            File.SetAttributes(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[1], FileAttributes.Normal);
                            File.SetAttributes(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[2], FileAttributes.Normal);

                            File.Delete(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_RapidFolder_DirTo + strArry_filesToSync[0]);
                            File.Delete(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[1]);
                            File.Delete(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[2]);

                            File.Copy(str_SAY_path_src + strArry_filesToSync[0], str_DAY_path_dst_CompleteFolder_File + str_DAY_path_RapidFolder_DirTo + strArry_filesToSync[0], true);

                            File.Copy(str_SAY_path_src + strArry_filesToSync[1], str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[1], true);
                            File.Copy(str_SAY_path_src + strArry_filesToSync[2], str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[2], true);
                        }
                        catch
                        {
                            SG_msg_Error_ReplacedRapidModule(str_DAY_path_dst_CompleteFolder_File);
                        }
                    }
                }
                else if (str_RobotWare_VersionFolder.StartsWith("SmartGripper_"))
                {
                    // Get path to RobotWare version for RW7
                    str_DAY_path_dst_CompleteFolder_File = pathLocalLow + str_RobotWare_VersionFolder;

                    // Check folder content, update if required
                    if (Directory.Exists(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_LocalLow_RapidFolder_DirTo) &&
                        !File.ReadLines(str_DAY_path_src + strArry_filesToSync[0]).SequenceEqual(File.ReadLines(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_LocalLow_RapidFolder_DirTo + strArry_filesToSync[0])))
                    {

                        SG_msg_warning_ReplacedRapidModule(str_DAY_path_dst_CompleteFolder_File);
                        try
                        {
                            if (File.Exists(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[3]))
                            {
                                File.SetAttributes(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[3], FileAttributes.Normal);
                                File.Delete(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[3]);
                            }

                            File.SetAttributes(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_LocalLow_RapidFolder_DirTo + strArry_filesToSync[0], FileAttributes.Normal);
                            File.SetAttributes(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[1], FileAttributes.Normal);
                            File.SetAttributes(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[2], FileAttributes.Normal);

                            File.Delete(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_LocalLow_RapidFolder_DirTo + strArry_filesToSync[0]);
                            File.Delete(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[1]);
                            File.Delete(str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[2]);

                            File.Copy(str_DAY_path_src + strArry_filesToSync[0], str_DAY_path_dst_CompleteFolder_File + str_DAY_path_LocalLow_RapidFolder_DirTo + strArry_filesToSync[0], true);

                            File.Copy(str_DAY_path_src + strArry_filesToSync[1], str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[1], true);
                            File.Copy(str_DAY_path_src + strArry_filesToSync[2], str_DAY_path_dst_CompleteFolder_File + str_DAY_path_SysFolder_DirTo + strArry_filesToSync[2], true);
                        }
                        catch
                        {
                            SG_msg_Error_ReplacedRapidModule(str_DAY_path_dst_CompleteFolder_File);
                        }
                    }
                }
            }
        }


        #endregion FILE_HANDLING

        #region INITIALIZING_HANDLING

        /// <summary>
        /// Called only within OnInitialize and OnLoad functions.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="b_ReInitialize"></param>
        private void SC_Initialization(SmartComponent component, bool b_ReInitialize = false)
        {
            if (!b_ReInitialize)
            {
                Logger.AddMessage(
                    new LogMessage(component.Name + "-> Initializing SmartComponent.")
                );
            }
            // --- Setting of variables for all Initialize/(Load/LibraryReplaced) the SmartComponent ---

            str_DirPathOf_ProjectContent_LOCAL = Get_DirPathOf_ProjectContent(component);
            if (str_DirPathOf_ProjectContent_LOCAL == "")
            {
                return;
            }

            if (!b_ReInitialize)
            {
                // -- Needed for update scope given by the Addin --
                Update_SG_RapidVersion(str_DirPathOf_ProjectContent_LOCAL + Constants.STR_SUBPATH_RAPID);
            }

            // - Clear GraphicComponents in SmartComponent.
            component.GraphicComponents.Clear();

            // - Add Mechanism and CAD to SmartComponent from Libary
            // -- Load Libary, Set Properties -- (not thread safe)


            Mechanism[] mec_Arry_mech = SG_LoadLibMechanisms(component, str_DirPathOf_ProjectContent_LOCAL + Constants.STR_SUBPATH_AddIn + Constants.STR_SUBPATH_Mechanism);
            // The library mechanisms are cached under "meA" right away. Initialize_SC later
            // replaces them with the ones found in scParent.
            component.StateCache.Add("meA", mec_Arry_mech);

            HM_LoadLibCADs(component, str_DirPathOf_ProjectContent_LOCAL + Constants.STR_SUBPATH_AddIn + Constants.STR_SUBPATH_CAD);

            // Use base OnLoad method for ReInitialization of LocalVariables
            base.OnLoad(component);
            // Counts components that are still waiting to link; Initialize_SC lowers it.
            i_LoadingAmount++;


            // The first load attempt waits UpdateTime_Loading (200 ms), so other components can
            // finish loading.
            RobotStudioAPI.RunOnMainThread(() =>
            {
                // Time is needed to let all SmartComponents loaded
                Timer_start(component, UpdateTime_Loading, "Load");
            });
        }

        /// <summary>
        /// Called after pasting the SmartComponent in a station.
        /// </summary>
        /// <param name="component">SmartComponent object instance</param>
        public override void OnInitialize(SmartComponent component)
        {
            // Paste re-initializes without the log message and without the file sync.
            SC_Initialization(component, true);
        }

        /// <summary>
        /// Called as soon as the library corresponding to the SmartComponent is replaced.
        /// </summary>
        /// <param name="component">SmartComponent object instance</param>
        public override void OnLibraryReplaced(SmartComponent component)
        {
        }

        /// <summary>
        /// Called when RobotStudio is Loaded, and the SmartComponent is called in code.
        /// </summary>
        /// <param name="component">SmartComponent object instance</param>
        public override void OnLoad(SmartComponent component)
        {
            SC_Initialization(component);
        }

        /// <summary>
        /// Returns SmartComponent if found and can be typecasted as SmartComponent, otherwise returns null.
        /// Task Check if SmartComponent object exists in scParent.StateCache["component"], which should contain in the code behind of the SC the logic component object.
        /// Therefore an properties SC referencing the code behind of the logic SC should call this function to get the logic SC object.
        /// </summary>
        /// <param name="scParent"></param>
        /// <returns></returns>
        private static SmartComponent Get_component_from_scParent(SmartComponent scParent)
        {
            SmartComponent smartComponent = null;
            Station station = Station.ActiveStation;
            if (station == null || station.ContainingProject == null)
            {
                return smartComponent;
            }

            scParent.StateCache.TryGetValue("component", out object obj_smartComponent);
            if (obj_smartComponent != null)
            {
                smartComponent = obj_smartComponent as SmartComponent;
            }
            return smartComponent;
        }

        /// <summary>
        /// Returns SmartComponent if found and can be typecasted as SmartComponent, otherwise returns null.
        /// Task Check if SmartComponent object exists in component.StateCache["scParent"].
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        private static SmartComponent Get_scParent_from_component(SmartComponent component)
        {
            SmartComponent smartComponent = null;
            Station station = Station.ActiveStation;
            if (station == null || station.ContainingProject == null)
            {
                return smartComponent;
            }

            component.StateCache.TryGetValue("scParent", out object obj_smartComponent);
            if (obj_smartComponent != null)
            {
                smartComponent = obj_smartComponent as SmartComponent;
            }
            return smartComponent;
        }

        /// <summary>
        /// Load libary mechanisms into the SmartComponent and return libary mechanisms in an array.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="path_location_dir"></param>
        /// <returns></returns>
        private static Mechanism[] SG_LoadLibMechanisms(SmartComponent component, string path_location_dir)
        {
            // - create gripper mechanisms and setting all properties -
            Mechanism[] mec_Arry_mech = new Mechanism[Constants.AMOUNT_Mechanisms];

            component.PhysicsMotionControl = PhysicsMotionControl.Uncontrolled;

            // - Add library mechanisms into SC
            GraphicComponent gc_libCompTemp = component.GraphicComponents.AddLibraryComponent(path_location_dir + Constants.STR_ARR_MechNames[Constants.IDX_Mech_SG_Servo] + ".rslib");

            gc_libCompTemp.PhysicsMotionControl = PhysicsMotionControl.Uncontrolled;
            mec_Arry_mech[Constants.IDX_Mech_SG_Servo] = gc_libCompTemp as Mechanism;


            gc_libCompTemp = component.GraphicComponents.AddLibraryComponent(path_location_dir + Constants.STR_ARR_MechNames[Constants.IDX_Mech_SG_Servo_Camera] + ".rslib");

            gc_libCompTemp.PhysicsMotionControl = PhysicsMotionControl.Uncontrolled;
            mec_Arry_mech[Constants.IDX_Mech_SG_Servo_Camera] = gc_libCompTemp as Mechanism;


            gc_libCompTemp = component.GraphicComponents.AddLibraryComponent(path_location_dir + Constants.STR_ARR_MechNames[Constants.IDX_Mech_SG_Servo_One_Vacuum] + ".rslib");

            gc_libCompTemp.PhysicsMotionControl = PhysicsMotionControl.Uncontrolled;
            mec_Arry_mech[Constants.IDX_Mech_SG_Servo_One_Vacuum] = gc_libCompTemp as Mechanism;


            gc_libCompTemp = component.GraphicComponents.AddLibraryComponent(path_location_dir + Constants.STR_ARR_MechNames[Constants.IDX_Mech_SG_Servo_One_Vacuum_Camera] + ".rslib");

            gc_libCompTemp.PhysicsMotionControl = PhysicsMotionControl.Uncontrolled;
            mec_Arry_mech[Constants.IDX_Mech_SG_Servo_One_Vacuum_Camera] = gc_libCompTemp as Mechanism;


            gc_libCompTemp = component.GraphicComponents.AddLibraryComponent(path_location_dir + Constants.STR_ARR_MechNames[Constants.IDX_Mech_SG_Servo_Two_Vacuum] + ".rslib");

            gc_libCompTemp.PhysicsMotionControl = PhysicsMotionControl.Uncontrolled;
            mec_Arry_mech[Constants.IDX_Mech_SG_Servo_Two_Vacuum] = gc_libCompTemp as Mechanism;

            // set mechanism properties
            foreach (Mechanism mechanism in mec_Arry_mech)
            {
                // - Set GraphicComponent properties -
                mechanism.Visible = false;

                // - Set ProjectObject properties -
                mechanism.UIVisible = false; //because duplicate.

                // Disconnecting from the library lets the hidden copies be renamed and changed.
                mechanism.DisconnectFromLibrary();
            }
            return mec_Arry_mech;
        }

        /// <summary>
        /// Load libary CADs of a defined Part into the SmartComponent and return an array of the CAD names, which the CADs are named with.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="str_path_part_dir"></param>
        /// <param name="str_PartName"></param>
        private static string[] HM_LoadPartLibCADs(SmartComponent component, string str_path_part_dir, string str_PartName)
        {
            List<string> listStr_VersionNames = new List<string>();
            str_path_part_dir += str_PartName;
            GraphicComponent gc_libCompTemp;
            int i_versionnumber = 0;

            DirectoryInfo[] DirInfoArry_versions = new DirectoryInfo(str_path_part_dir).GetDirectories();
            string[] strArry_versions = new string[DirInfoArry_versions.Length];

            for (int idx_version = 0; idx_version < DirInfoArry_versions.Length; idx_version++)
            {
                strArry_versions[idx_version] = DirInfoArry_versions[idx_version].Name;
            }

            Array.Sort(strArry_versions);

            foreach (string str_versionName in strArry_versions)
            {
                string str_subpath_version = str_path_part_dir + Path.DirectorySeparatorChar + str_versionName + Path.DirectorySeparatorChar;
                string str_versionnumber = "_" + i_versionnumber.ToString();

                gc_libCompTemp = component.GraphicComponents.AddLibraryComponent(
                    str_subpath_version + str_PartName + ".rslib");
                foreach (GraphicComponent gc_Children in gc_libCompTemp.ChildInstances.ToList())
                {
                    // - Set Name to have changes on duplicating
                    gc_Children.Name += str_versionnumber;

                    // - Set ProjectObject properties -
                    gc_Children.UIVisible = false; //because duplicate.
                    gc_Children.Visible = false;

                    component.GraphicComponents.Add(gc_Children);
                    gc_Children.DisconnectFromLibrary();
                }
                // remove gc_libCompTemp after adding its childs
                component.GraphicComponents.Remove(gc_libCompTemp);
                listStr_VersionNames.Add(str_versionName);

                //Increment a visual reference to make unique names in the SmartComponent structure, which enables usage of all variants.
                i_versionnumber++;
            }


            string str_allVersions = "";
            foreach (string str_versionName in listStr_VersionNames)
            {
                str_allVersions += str_versionName + ";";
            }
            // The part folder needs at least one version subfolder; with none the string is empty
            // and removing the last character throws.
            str_allVersions = str_allVersions.Remove(str_allVersions.Length - 1, 1);

            // include for each Part the possible Versions, as Stringlist for Property
            component.Properties["Version_" + str_PartName].Attributes.Add("AllowedValues", str_allVersions);

            return listStr_VersionNames.ToArray();
        }

        /// <summary>
        /// Load all necessary CADs libary parts into the SmartComponent.
        /// Create SmartComponentStateCache property StateCache with all Versions of the CADs
        /// sorted by the arraylist of the mechanisms, as a 2d array of Strings for Dictionary.
        /// Keys are Strings, values are all Objects, thats why a 2d Array List of Strings can be saved.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="path_location_dir"></param>
        /// <returns></returns>
        private static void HM_LoadLibCADs(SmartComponent component, string path_location_dir)
        {
            // - Add CADs and setting all properties -
            // -- Hand CAD Library Load --
            foreach (string str_PartName in Constants.STR_ARR_CADsPartNames)
            {
                component.StateCache.Add(
                    "Versions_" + str_PartName,
                    HM_LoadPartLibCADs(component, path_location_dir, str_PartName));
            }
        }

        /// <summary>
        /// Returns index of the version given, for the CadsPart, sorted in the statecache of the SmartComponent.
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="str_CADsPartName"></param>
        /// <param name="str_VersionName"></param>
        /// <returns></returns>
        private static int HM_GetVersionsIdx_for_PartNameAndVersionName(SmartComponent scParent, string str_CADsPartName, string str_VersionName)
        {
            if (!scParent.StateCache.TryGetValue("Versions_" + str_CADsPartName, out object arry_strVersions))
            {
                return -1;
            }
            // Returns -1 when the name is not listed; callers fall back to index 0.
            return Array.IndexOf(arry_strVersions as string[], str_VersionName);
        }

        /// <summary>
        /// Returns index of the given CADsPartName
        /// </summary>
        /// <param name="str_PartName"></param>
        private static int Index_for_PartName(string str_PartName)
        {
            return Array.IndexOf(Constants.STR_ARR_CADsPartNames, str_PartName);
        }

        /// <summary>
        /// Returns string array names of the SubCAD components inside the given Part
        /// </summary>
        /// <param name="str_PartName"></param>
        private static string[] SubPartNames_for_PartName(string str_PartName)
        {
            // An unknown part name gives index -1 and throws here.
            return Constants.STR_ARR_CADs[Index_for_PartName(str_PartName)].ToArray();
        }

        /// <summary>
        /// Returns index of the mechanism name in an string array of the mech names.
        /// </summary>
        /// <param name="str_MechName"></param>
        /// <returns></returns>
        private static int Index_for_MechName(string str_MechName)
        {
            return Array.IndexOf(Constants.STR_ARR_MechNames, str_MechName);
        }

        /// <summary>
        /// Switch mechanism between ArryMechanisms from index to index.
        /// Will set in newly visible mechanisms the index of the Mechanism Name in the Property SmartGripper_Model without triggering for On Event.
        /// Depend on stateCache of Mechanisms -> any state gets changed by this function, do not work in multithread.
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="i_idx_version_act"></param>
        /// <param name="i_idx_version_new"></param>
        private static void SG_Switch_Mechanism(SmartComponent scParent, int i_idx_version_act, int i_idx_version_new, bool b_forceHideIfEqual = false)
        {
            // Indexes are clamped to 0..4 to match the five cached mechanisms. For example, a
            // model signal of 7 selects index 4.
            if (i_idx_version_act >= Constants.AMOUNT_Mechanisms)
            {
                i_idx_version_act = Constants.AMOUNT_Mechanisms - 1;
            }
            if (i_idx_version_act < 0)
            {
                i_idx_version_act = 0;
            }
            if (i_idx_version_new >= Constants.AMOUNT_Mechanisms)
            {
                i_idx_version_new = Constants.AMOUNT_Mechanisms - 1;
            }
            if (i_idx_version_new < 0)
            {
                i_idx_version_new = 0;
            }

            if (scParent.StateCache.TryGetValue("meA", out object obj_Mechs))
            {
                Mechanism[] mechs_Version = obj_Mechs as Mechanism[];

                if (mechs_Version != null)
                {
                    // hide mechlinks and make old one visible again if only one int was changed
                    if (Convert.ToInt32(scParent.IOSignals["di_Hide_SC"].Value) != 1)
                    {
                        mechs_Version[i_idx_version_new].Visible = true;

                        //we need to load all frames and set them invisible, because stateCache will keep them visible 
                        //and default value for visible is true. Frames beside this one should be hidden
                        foreach (Frame v in mechs_Version[i_idx_version_new].Frames)
                        {
                            v.Visible = false;
                            v.ShowName = false;
                        }
                        foreach (GraphicComponent scChildren in mechs_Version[i_idx_version_new].GraphicComponents)
                        {
                            foreach (Frame frm in scChildren.Frames)
                            {
                                frm.Visible = false;
                                frm.ShowName = false;
                            }
                        }
                    }

                    if (i_idx_version_act != i_idx_version_new || b_forceHideIfEqual)
                    {
                        mechs_Version[i_idx_version_act].Visible = false;
                    }
                    // Property and signal are written only on a mismatch. This stops their change
                    // handlers from calling this method again.
                    if (Index_for_MechName((string)scParent.Properties["SmartGripper_Model"].Value) != i_idx_version_new)
                    {
                        RobotStudioAPI.RunOnMainThread(() =>
                        {
                            scParent.Properties["SmartGripper_Model"].Value = Constants.STR_ARR_MechNames[i_idx_version_new];
                        });
                    }
                    if (Convert.ToInt32(scParent.IOSignals["gi_SmartGripper_Model"].Value) != i_idx_version_new)
                    {
                        RobotStudioAPI.RunOnMainThread(() =>
                        {
                            scParent.IOSignals["gi_SmartGripper_Model"].Value = i_idx_version_new;

                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns array of all ProjObjs inside of the given scParent, corresponding to their SubPartNames for the given Part.
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="str_PartName"></param>
        /// <returns></returns>
        private static ProjectObject[] SG_Get_All_CAD_Children_For_PartName(SmartComponent scParent, string str_PartName)
        {
            if (!scParent.StateCache.TryGetValue(
                "Versions_" + str_PartName,
                out object arry_strVersions))
            {
                return null;
            }
            string[] strArry_versions = arry_strVersions as string[];
            List<ProjectObject> listPo_CADs = new List<ProjectObject>();
            string[] strArry_SubPartNames = SubPartNames_for_PartName(str_PartName);

            List<string> listStr_DetectStr_forCADChildParts = new List<string>();
            for (int idx_version = 0; idx_version < strArry_versions.Length; idx_version++)
            {
                for (int idx_subPart = 0; idx_subPart < strArry_SubPartNames.Length; idx_subPart++)
                {
                    listStr_DetectStr_forCADChildParts.Add(strArry_SubPartNames[idx_subPart] + "_" + idx_version);
                }
            }

            foreach (GraphicComponent gc_child in scParent.Children.Where(c => c is GraphicComponent))
            {
                if (listStr_DetectStr_forCADChildParts.Contains(gc_child.Name))
                {
                    foreach (string str_detectStr_CADPart in listStr_DetectStr_forCADChildParts)
                    {
                        if (str_detectStr_CADPart == gc_child.Name)
                        {
                            listPo_CADs.Add(gc_child);
                        }
                    }
                }
            }
            return listPo_CADs.ToArray();
        }

        /// <summary>
        /// Switch version of one CAD at once throw all Mechanisms 
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="str_PartName"></param>
        /// <param name="i_idx_version_act"></param>
        /// <param name="i_idx_version_new"></param>
        private static void HM_SwitchCADsVersionForPart(SmartComponent scParent, string str_PartName, int i_idx_version_act, int i_idx_version_new, bool b_forceHideIfEqual = false)
        {
            if (!scParent.StateCache.TryGetValue(
                "Versions_" + str_PartName,
                out object arry_strVersions))
            {
                return;
            }
            string[] str_arry_versions = arry_strVersions as string[];
            string[] strArry_SubPartNames = SubPartNames_for_PartName(str_PartName);

            string[] str_arry_DetectStr_forCADChildParts_ACT = new string[strArry_SubPartNames.Length];
            string[] str_arry_DetectStr_forCADChildParts_NEW = new string[strArry_SubPartNames.Length];

            // Version indexes are clamped into the list. A lookup of -1 for an unknown name
            // becomes 0.
            if (i_idx_version_act >= str_arry_versions.Length)
            {
                i_idx_version_act = str_arry_versions.Length - 1;
            }
            if (i_idx_version_act < 0)
            {
                i_idx_version_act = 0;
            }
            if (i_idx_version_new >= str_arry_versions.Length)
            {
                i_idx_version_new = str_arry_versions.Length - 1;
            }
            if (i_idx_version_new < 0)
            {
                i_idx_version_new = 0;
            }

            for (int idx_subPart = 0; idx_subPart < strArry_SubPartNames.Length; idx_subPart++)
            {
                str_arry_DetectStr_forCADChildParts_ACT[idx_subPart] = strArry_SubPartNames[idx_subPart] + "_" + i_idx_version_act;
                str_arry_DetectStr_forCADChildParts_NEW[idx_subPart] = strArry_SubPartNames[idx_subPart] + "_" + i_idx_version_new;
            }

            List<GraphicComponent>[] gcList_Lrfs_Children_in = {
            new List<GraphicComponent>(),
            new List<GraphicComponent>()
            };

            List<GraphicComponent>[] gcList_Lrfs_Children_out = {
            new List<GraphicComponent>(),
            new List<GraphicComponent>()
            };

            if (Convert.ToInt32(scParent.IOSignals["di_Hide_SC"].Value) != 1)
            {
                foreach (GraphicComponent scChildren in scParent.Children.Where(c => c is GraphicComponent))
                {
                    // hide SmartComponent childs if "only one" part was changed
                    if (str_arry_DetectStr_forCADChildParts_NEW.Contains(scChildren.Name))
                    {
                        foreach (string str_detectStr_CADPart in str_arry_DetectStr_forCADChildParts_NEW)
                        {
                            if (str_detectStr_CADPart == scChildren.Name)
                            {
                                scChildren.Visible = true;
                                scChildren.Detectable = false;

                                // find index of version to make distinct LRFs for Vacuum and Finger sensing
                                string strPartname = str_detectStr_CADPart.Split('_')[0];
                                int idxOfLrfs = Array.IndexOf(Constants.STR_ARR_CADs_FingersNames, strPartname);

                                // find LRFs
                                foreach (GraphicComponent gc_Child in scChildren.Children.Where(c => c is GraphicComponent))
                                {
                                    if (gc_Child.Name.StartsWith("SensePlane_In"))
                                    {
                                        gc_Child.Detectable = false;
                                        gc_Child.Visible = false;
                                        gcList_Lrfs_Children_in[idxOfLrfs].Add(gc_Child);
                                    }
                                    else if (gc_Child.Name.StartsWith("SensePlane_Out"))
                                    {
                                        
                                        gc_Child.Detectable = false;
                                        gc_Child.Visible = false;
                                        gcList_Lrfs_Children_out[idxOfLrfs].Add(gc_Child);
                                    }
                                    else
                                    {
                                        gc_Child.Detectable = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (i_idx_version_act != i_idx_version_new || b_forceHideIfEqual)
            {
                foreach (GraphicComponent scChildren in scParent.Children.Where(c => c is GraphicComponent))
                {
                    // make everything invisible as default
                    if (str_arry_DetectStr_forCADChildParts_ACT.Contains(scChildren.Name))
                    {
                        foreach (string str_detectStr_CADPart in str_arry_DetectStr_forCADChildParts_ACT)
                        {
                            if (str_detectStr_CADPart == scChildren.Name)
                            {
                                scChildren.Visible = false;
                            }
                        }
                    }
                }
            }
            if ((string)scParent.Properties["Version_" + str_PartName].Value != str_arry_versions[i_idx_version_new])
            {
                RobotStudioAPI.RunOnMainThread(() =>
                {
                    scParent.Properties["Version_" + str_PartName].Value = str_arry_versions[i_idx_version_new];
                });
            }

            // only for fingers!
            if (Convert.ToInt32(scParent.IOSignals["gi_Version_Fingers"].Value) != i_idx_version_new)
            {
                RobotStudioAPI.RunOnMainThread(() =>
                {
                    scParent.IOSignals["gi_Version_Fingers"].Value = i_idx_version_new;
                });
            }


            // The sense planes of the newly shown version replace the cached lists. This way
            // finger sensing follows the visible CAD.
            scParent.StateCache["gcLrfsF_I"] = gcList_Lrfs_Children_in;
            scParent.StateCache["gcLrfsF_O"] = gcList_Lrfs_Children_out;
        }

        /// <summary>
        /// Function to start execution and set a new target
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="d_arr_Target"></param>
        private static void SG_SetNewMechTarget(SmartComponent scParent, double[] d_arr_Target)
        {
            // Stays 0 when the target is null or no mechanisms are cached, so the step loop treats
            // the move as finished at once.
            double d_moveTimeRemain_ms = 0; // Time which should be coded in, if there is no new target Found
            if (d_arr_Target != null && scParent.StateCache.TryGetValue("meA", out object obj_mechs))
            {
                // Only joint 0 of mechanism 0 sets the distance, because all five mechanisms are
                // driven to the same joint values.
                d_moveTimeRemain_ms = Math.Abs(((Mechanism[])obj_mechs)[0].GetJointValues()[0] - d_arr_Target[0]);

                // The signal is read as an integer scaled by 0.0001; for example, a
                // gi_hand_MaxSpeed of 200 gives 0.02 per millisecond.
                double d_actSpeed = Convert.ToInt32(scParent.IOSignals["gi_hand_MaxSpeed"].Value) * 0.0001; // transform m/s into (mm/ms)
                // Travel time is distance over speed times 1000. For example, a distance of 0.025
                // at a signal of 200 gives 0.025 / 0.02 * 1000 = 1250 ms.
                d_moveTimeRemain_ms = d_moveTimeRemain_ms / d_actSpeed * 1000; // Calc time for route and transform in milli seconds.
            }

            if (scParent.StateCache.ContainsKey("mtr"))
            {
                scParent.StateCache["mtr"] = d_moveTimeRemain_ms;
            }
            else
            {
                scParent.StateCache.Add("mtr", d_moveTimeRemain_ms);
            }

            if (scParent.StateCache.ContainsKey("meT"))
            {
                scParent.StateCache["meT"] = d_arr_Target;
            }
            else
            {
                scParent.StateCache.Add("meT", d_arr_Target);
            }

            // A null target ends the move, so SysState is restored from the command that caused
            // it.
            if (d_arr_Target == null)
            {
                // Handle gripping Event end, and restore old state of SysState
                if (Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) == Constants.IDX_REF_SIGSUB_CMD_di_AGILEGRIPINWARD || // gi_hand_CmdGripper = CmdGrip1Calib
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) == Constants.IDX_REF_SIGSUB_CMD_di_AGILEGRIPOUTWARD || // gi_hand_CmdGripper = CmdGrip2Calib
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) == Constants.IDX_REF_SIGSUB_CMD_di_FORCINGINWARDOUT || // CmdGrip1Step
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) == Constants.IDX_REF_SIGSUB_CMD_di_FORCINGOUTWARDIN) // CmdGrip1Basic
                {
                    scParent.IOSignals["go_hand_SysState"].Value = Constants.IDX_REF_SIGSUB_STATE_do_KEEPOBJECT;
                }
                if (Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) == Constants.IDX_REF_SIGSUB_CMD_di_FREEMOVETOMAXPOS || // CmdGrip1Max
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) == Constants.IDX_REF_SIGSUB_CMD_di_FREEMOVETOMINPOS) // CmdGrip1Min
                {
                    scParent.IOSignals["go_hand_SysState"].Value = Constants.IDX_REF_SIGSUB_STATE_do_ACTIONCOMPLETED; // GripSuccess
                }
            }
        }

        #endregion INITIALIZING_HANDLING

        #region USERINTERACTION_HANDLING

        /// <summary>
        /// Called when an input signal value changes.
        /// </summary>
        /// <param name="component">SmartComponent containing the IOSignal</param>
        /// <param name="signal">IOSignal to which it belongs and who has changed</param>
        public override void OnIOSignalValueChanged(SmartComponent component, IOSignal signal)
        {
            string strSignalname = signal.Name;
            if (strSignalname == null)
            {
                return;
            }
            // Signal values are converted to int, so every branch compares integer codes.
            int i_signalValue = Convert.ToInt32(signal.Value);

            // reinitialize the SmartComponent on request
            if (strSignalname == "ReInitialize_SmartGripper")
            {
                // Re-initialization also needs ReInitialization_Enabled, which Initialize_SC sets
                // to 0.
                if (i_signalValue == 1 && Convert.ToInt32(component.IOSignals["ReInitialization_Enabled"].Value) == 1)
                {
                    ReInitialze_SC(component);
                }
                return;
            }

            // do not investigate, because no smartcomponent was found
            if (component == null)
            {
                return;
            }

            SmartComponent scParent = Get_scParent_from_component(component);
            if (scParent == null)
            {
                // do not investigate in the mouse investigated parent SC
                if (Get_component_from_scParent(component) == null)
                {
                    return;
                }
                scParent = component;
            }

            double[] d_arr_Target = new double[Constants.AMOUNT_Joints_SG];

            if (strSignalname == "di_Hide_SC")
            {
                if (i_signalValue == 0)
                {
                    // Update Mechs and visibility FingerVersions
                    SG_Switch_Mechanism(scParent,
                        Index_for_MechName((string)scParent.Properties["SmartGripper_Model"].Value),
                        Index_for_MechName((string)scParent.Properties["SmartGripper_Model"].Value));

                    foreach (string str_PartName in Constants.STR_ARR_CADsPartNames)
                    {
                        int i_CAD_idx_act = HM_GetVersionsIdx_for_PartNameAndVersionName(
                                scParent, str_PartName, (string)scParent.Properties["Version_" + str_PartName].Value);
                        if (i_CAD_idx_act < 0)
                        {
                            i_CAD_idx_act = 0;
                        }
                        HM_SwitchCADsVersionForPart(scParent, str_PartName, i_CAD_idx_act, i_CAD_idx_act);
                    }
                }
                else
                {
                    // Update Mechs and visibility, FingerVersions
                    SG_Switch_Mechanism(scParent,
                        Index_for_MechName((string)scParent.Properties["SmartGripper_Model"].Value),
                        Index_for_MechName((string)scParent.Properties["SmartGripper_Model"].Value), true);
                    foreach (string str_PartName in Constants.STR_ARR_CADsPartNames)
                    {
                        int i_CAD_idx_act = HM_GetVersionsIdx_for_PartNameAndVersionName(
                                scParent, str_PartName, (string)scParent.Properties["Version_" + str_PartName].Value);
                        if (i_CAD_idx_act < 0)
                        {
                            i_CAD_idx_act = 0;
                        }
                        HM_SwitchCADsVersionForPart(scParent, str_PartName, i_CAD_idx_act, i_CAD_idx_act, true);
                    }
                }
            }
            else if (strSignalname == "gi_SmartGripper_Model")
            {
                // Update Mechs and visibility
                SG_Switch_Mechanism(scParent,
                    Index_for_MechName((string)scParent.Properties["SmartGripper_Model"].Value), i_signalValue);
            }
            else if (strSignalname == "gi_Version_Fingers")
            {
                // Update visibility for all Fingers CADs
                foreach (string str_PartName in Constants.STR_ARR_CADsPartNames)
                {
                    int i_CAD_idx_act = HM_GetVersionsIdx_for_PartNameAndVersionName(
                                scParent, str_PartName, (string)scParent.Properties["Version_" + str_PartName].Value);
                    if (i_CAD_idx_act < 0)
                    {
                        i_CAD_idx_act = 0;
                    }
                    HM_SwitchCADsVersionForPart(scParent, str_PartName, i_CAD_idx_act, i_signalValue);
                }
            }
            else if (strSignalname == "di_EmulateJustDuringSim")
            {
                // Start Simulation and Timer
                if (i_signalValue == 0)
                {
                    StartSimulationEmulator(scParent);
                }
                else
                {
                    StopSimulationEmulator(scParent);
                }
            }
            // connected output and input for blowoff
            else if (strSignalname == "di_hand_CmdBlowoff1")
            {
                scParent.IOSignals["do_hand_StatusBlowoff1"].Value = i_signalValue;
            }
            else if (strSignalname == "di_hand_CmdBlowoff2")
            {
                scParent.IOSignals["do_hand_StatusBlowoff2"].Value = i_signalValue;
            }
            else if (strSignalname == "di_hand_CmdVacuum1")
            {
                scParent.IOSignals["do_hand_StatusVacuum1"].Value = i_signalValue;
                // Manually activate/deactivate vacuum - for gripping with intelliSense where the intelligence is needed
                if (i_signalValue == 0)
                {
                    scParent.IOSignals["go_hand_ActualPressure1"].Value = 100;
                }
            }
            else if (strSignalname == "di_hand_CmdVacuum2")
            {
                scParent.IOSignals["do_hand_StatusVacuum2"].Value = i_signalValue;

                // Manually activate/deactivate vacuum - for gripping with intelliSense where the intelligence is needed
                if (i_signalValue == 0)
                {
                    scParent.IOSignals["go_hand_ActualPressure2"].Value = 100;
                }
            }
            else if (strSignalname == "gi_hand_CmdGripper")
            {
                if (i_signalValue == 0) // CmdNoAct
                {
                    SG_SetNewMechTarget(scParent, null);
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_JOGCLOSE) // CmdHome
                {
                    // Targets 0 and 0.025 are the two joint ends that the commands in this branch
                    // drive to.
                    d_arr_Target[0] = 0;
                    SG_SetNewMechTarget(scParent, d_arr_Target);
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_JOGOPEN) // CmdRelease
                {
                    d_arr_Target[0] = 0.025;
                    SG_SetNewMechTarget(scParent, d_arr_Target);
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_AGILEGRIPINWARD) // CmdGrip1Calib
                {
                    // calibrate at home position
                    d_arr_Target[0] = 0;
                    SG_SetNewMechTarget(scParent, d_arr_Target);
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_AGILEGRIPOUTWARD) // CmdGrip2Calib
                {
                    // calibrate at release position
                    d_arr_Target[0] = 0.025;
                    SG_SetNewMechTarget(scParent, d_arr_Target);
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_GRIPOUTWARDIN) // CmdStop
                {
                    // Stop and continue only set SysState; the movement changes in the
                    // go_hand_SysState branch.
                    scParent.IOSignals["go_hand_SysState"].Value = Constants.IDX_REF_SIGSUB_STATE_do_GRIPMOVEOUTWARDIN;
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_GRIPINWARDOUT) // CmdCont
                {
                    scParent.IOSignals["go_hand_SysState"].Value = Constants.IDX_REF_SIGSUB_STATE_do_GRIPMOVEINWARDOUT;
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_FORCINGOUTWARDIN) // CmdGrip1Basic
                {
                    d_arr_Target[0] = 0;
                    SG_SetNewMechTarget(scParent, d_arr_Target);
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_FORCINGINWARDOUT) // CmdGrip1Step
                {
                    d_arr_Target[0] = 0.025;
                    SG_SetNewMechTarget(scParent, d_arr_Target);
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_FREEMOVETOMINPOS) // CmdGrip1Min
                {
                    // The min position signal uses the same 0.0001 scale and is offset by
                    // Calibrated_Zero. For example, 100 with zero 0.002 gives a target of 0.012.
                    d_arr_Target[0] = Convert.ToInt32(scParent.IOSignals["gi_hand_MinPosition"].Value) * 0.0001 + (double)scParent.Properties["Calibrated_Zero"].Value;
                    SG_SetNewMechTarget(scParent, d_arr_Target);
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_FREEMOVETOMAXPOS) // CmdGrip1Max
                {
                    d_arr_Target[0] = Convert.ToInt32(scParent.IOSignals["gi_hand_MaxPosition"].Value) * 0.0001 + (double)scParent.Properties["Calibrated_Zero"].Value;
                    SG_SetNewMechTarget(scParent, d_arr_Target);
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_GOTOCALIBRATION || i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_GCALIBRATION) // CmdReset, CmdReCalib
                {
                    // reset target and calibrate position of gripper
                    SG_SetNewMechTarget(scParent, null);
                    // calibration - setting new zero, sample value under new defined zero and set rapid
                    if (scParent.StateCache.TryGetValue("meA", out object obj_mechs))
                    {
                        Mechanism[] mechs = obj_mechs as Mechanism[];
                        // Assumption that all Mechanisms have the same State.
                        if (mechs[0] != null)
                        {
                            // The current joint value becomes the new zero, so the reported
                            // position restarts at 0.
                            scParent.Properties["Calibrated_Zero"].Value = mechs[0].GetJointValues()[0];
                            scParent.IOSignals["go_hand_ActualPosition"].Value = 0;
                        }
                    }
                    scParent.IOSignals["go_hand_SysState"].Value = Constants.IDX_REF_SIGSUB_STATE_do_ACTIONCOMPLETED;
                }
                else if (i_signalValue == Constants.IDX_REF_SIGSUB_CMD_di_GOTOREADY) // CmdResetKeepCalib
                {
                    // reset target of gripper
                    SG_SetNewMechTarget(scParent, null);
                    // setting sysstate to ready
                    scParent.IOSignals["go_hand_SysState"].Value = Constants.IDX_REF_SIGSUB_STATE_do_READY;
                }
            }
            else if (strSignalname == "go_hand_SysState")
            {
                if (i_signalValue != Constants.IDX_REF_SIGSUB_STATE_do_READY) // Ready
                {
                    // Update Gripper model, if SysState = Stop / Cont
                    if (i_signalValue == Constants.IDX_REF_SIGSUB_STATE_do_GRIPMOVEOUTWARDIN) // Stop
                    {
                        d_arr_Target[0] = 0;
                        // Update gripper model during pull back after stop, because it stops in the middle.
                        SG_SetNewMechTarget(scParent, d_arr_Target);
                    }
                    else if (i_signalValue == Constants.IDX_REF_SIGSUB_STATE_do_GRIPMOVEINWARDOUT) // Cont
                    {
                        d_arr_Target[0] = 0.025;
                        // Update gripper model during rampup after stop, because it stops in the middle.
                        SG_SetNewMechTarget(scParent, d_arr_Target);
                    }
                }
            }
        }

        /// <summary>
        /// Called when a property value changes.
        /// </summary>
        /// <param name="component">SmartComponent containing the property</param>
        /// <param name="changedProperty">Changed dynamic property</param>
        /// <param name="oldValue">Object containing the old value</param>
        public override void OnPropertyValueChanged(SmartComponent component, DynamicProperty changedProperty, object oldValue)
        {
            if (component == null)
            {
                return;
            }
            SmartComponent scParent = Get_scParent_from_component(component);
            if (scParent == null)
            {
                // do not investigate in the mouse investigated attachted SC
                if (Get_component_from_scParent(component) == null)
                {
                    return;
                }
                scParent = component;
            }
            string strPropertyName = changedProperty.Name;
            if (strPropertyName == null)
            {
                return;
            }
            if (strPropertyName == "Attach_detected_object_to_Fingers_or_Detach")
            {
                Fingers_AttachDetach_Handling(scParent, true);
            }
            else if (strPropertyName == "Attach_detected_object_to_Vacuum_1_or_Detach")
            {
                // The controller is switched only when the property disagrees with the current
                // vacuum command.
                if ((Convert.ToInt32(scParent.IOSignals["di_hand_CmdVacuum1"].Value) == 0 && (bool)changedProperty.Value) ||
                    (Convert.ToInt32(scParent.IOSignals["di_hand_CmdVacuum1"].Value) == 1 && !(bool)changedProperty.Value))
                {
                    Manually_SwitchVacuum(scParent, (bool)changedProperty.Value, false);
                }
            }
            else if (strPropertyName == "Attach_detected_object_to_Vacuum_2_or_Detach")
            {
                if ((Convert.ToInt32(scParent.IOSignals["di_hand_CmdVacuum2"].Value) == 0 && (bool)changedProperty.Value) ||
                    (Convert.ToInt32(scParent.IOSignals["di_hand_CmdVacuum2"].Value) == 1 && !(bool)changedProperty.Value))
                {
                    Manually_SwitchVacuum(scParent, (bool)changedProperty.Value, true);
                }
            }
            else
            {
                // check if property is version change, and exit in that case.
                if (strPropertyName.StartsWith("Version_"))
                {
                    string str_PartName = strPropertyName.Remove(0, "Version_".Length);
                    HM_SwitchCADsVersionForPart(scParent,
                        str_PartName,
                        HM_GetVersionsIdx_for_PartNameAndVersionName(scParent, str_PartName, (string)oldValue),
                        HM_GetVersionsIdx_for_PartNameAndVersionName(scParent, str_PartName, (string)changedProperty.Value));
                }
                else if (strPropertyName == "SmartGripper_Model")
                {
                    SG_Switch_Mechanism(scParent,
                        Index_for_MechName((string)oldValue),
                        Index_for_MechName((string)changedProperty.Value));
                }
                // Ignore any other Property change, if not during Simulation.
                else
                {
                    if (Simulator.State == SimulationState.Starting ||
                        Simulator.State == SimulationState.Running)
                    {
                        // Manipulate during during Simulation/Starting the jointvalues
                        if (strPropertyName.StartsWith("FingerPosition") && scParent.StateCache.TryGetValue("meA", out object obj_Mechs))
                        {
                            Mechanism[] mechs_Version = obj_Mechs as Mechanism[];

                            if (mechs_Version[0] != null)
                            {
                                double[] d_arry_newJointValues = new double[Constants.AMOUNT_ARR_Joints[0]];
                                for (int idx_Joint = 0; idx_Joint < Constants.AMOUNT_ARR_Joints[0]; idx_Joint++)
                                {
                                    if (strPropertyName == "FingerPosition")
                                    {
                                        d_arry_newJointValues[idx_Joint] = (double)changedProperty.Value;
                                    }
                                    else
                                    {
                                        d_arry_newJointValues[idx_Joint] = (double)changedProperty.Value;
                                    }
                                }

                                double[] d_arry_oldJointValues = mechs_Version[0].GetJointValues();
                                for (int idx_Joint = 0; idx_Joint < d_arry_oldJointValues.Length; idx_Joint++)
                                {
                                    // Joint values are written only when they differ by more than
                                    // 0.000001.
                                    if (Math.Abs(d_arry_newJointValues[idx_Joint] - d_arry_oldJointValues[idx_Joint]) > 0.000001)
                                    {
                                        // "SwitchHandCmd" is a one-shot guard. It keeps the
                                        // controller command from being reset again until
                                        // Manually_SwitchHandCmd removes it.
                                        if (Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != 0 && !scParent.StateCache.ContainsKey("SwitchHandCmd"))
                                        {
                                            scParent.StateCache.Add("SwitchHandCmd", null);
                                            Manually_SwitchHandCmd(scParent);
                                        }

                                        HM_Mechs_SetAllJointValues(scParent, mechs_Version, d_arry_newJointValues);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion USERINTERACTION_HANDLING

        #region SIMULATION_HANDLING

        /// <summary>
        /// Called as soon as the SmartComponent requests the simulation state.
        /// </summary>
        /// <param name="component">SmartComponent object instance</param>
        /// <returns></returns>
        public override SimulationActorState QuerySimulationState(SmartComponent component)
        {
            if (component == null)
            {
                return SimulationActorState.Ignored;
            }
            SmartComponent scParent = Get_scParent_from_component(component);
            if (scParent == null)
            {
                // do not investigate in the mouse investigated attachted SC
                if (Get_component_from_scParent(component) == null)
                {
                    return SimulationActorState.Ignored;
                }
                scParent = component;
            }
            // The component takes part in the simulation only between OnSimulationStart and
            // OnSimulationStop.
            if (scParent.StateCache.ContainsKey("DuringSimulation"))
            {
                return SimulationActorState.Ready;
            }
            else
            {
                return SimulationActorState.Ignored;
            }
        }

        /// <summary>
        /// Called when the simulation starts.
        /// </summary>
        /// <param name="component">SmartComponent object instance</param>
        public override void OnSimulationStart(SmartComponent component)
        {
            if (component == null)
            {
                return;
            }
            SmartComponent scParent = Get_scParent_from_component(component);
            if (scParent == null)
            {
                // do not investigate in the mouse investigated attachted SC
                if (Get_component_from_scParent(component) == null)
                {
                    return;
                }
                scParent = component;
            }
            if (!scParent.StateCache.ContainsKey("DuringSimulation"))
            {
                scParent.StateCache.Add("DuringSimulation", true);
            }
        }

        /// <summary>
        /// Called in each simulation step.  
        /// The SmartComponent is responsible to calculate the movement of the connected mechanical unit to reach the target.
        /// </summary>
        /// <param name="component">SmartComponent object instance</param>
        /// <param name="simulationTime">Current simulation time in milliseconds</param>
        /// <param name="previousTime">Simulation time of the previous simulation step in milliseconds</param>
        public override void OnSimulationStep(SmartComponent component, double simulationTime, double previousTime)
        {

            if (component == null)
            {
                return;
            }
            SmartComponent scParent = Get_scParent_from_component(component);
            if (scParent == null)
            {
                // do not investigate in the mouse investigated attached SC
                if (Get_component_from_scParent(component) == null)
                {
                    return;
                }
                scParent = component;
            }

            double d_timestep_length_ms = simulationTime - previousTime;

            OnTimeStep_ExecutionHandling(scParent, d_timestep_length_ms);

            // The idle emulator goes on from the wall-clock time of this step, unless it is paused.
            if (scParent.StateCache.ContainsKey("LOT"))
            {
                scParent.StateCache["LOT"] = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            }
        }

        /// <summary>
        /// Called when the simulation stops.
        /// </summary>
        /// <param name="component">SmartComponent object instance</param>
        public override void OnSimulationStop(SmartComponent component)
        {
            if (component == null)
            {
                return;
            }
            SmartComponent scParent = Get_scParent_from_component(component);
            if (scParent == null)
            {
                // do not investigate in the mouse investigated attached SC
                if (Get_component_from_scParent(component) == null)
                {
                    return;
                }
                scParent = component;
            }
            if (scParent.StateCache.ContainsKey("DuringSimulation"))
            {
                scParent.StateCache.Remove("DuringSimulation");
            }

            // restart timer to detect changes e.g. attachment or moved with multiple revolute joints
            Timer_restart(scParent, (int)Simulator.Resolution);
        }

        #endregion SIMULATION_HANDLING

        #region TIMER_HANDLING

        /// <summary>
        /// Delete Timer inside of statecache of the given smartcomponent
        /// </summary>
        /// <param name="component"></param>
        private static void Timer_delete(SmartComponent component)
        {
            if (!component.StateCache.ContainsKey("Timer"))
            {
                return;
            }
            (component.StateCache["Timer"] as Timer).Enabled = false;
            (component.StateCache["Timer"] as Timer).Close();
            (component.StateCache["Timer"] as Timer).Dispose();
            component.StateCache.Remove("Timer");
        }

        /// <summary>
        /// Restart timer inside of statecache of the given smartcomponent and change Timeformilli
        /// </summary>
        /// <param name="component"></param>
        /// <param name="Time_until_Elapsed"></param>
        private static void Timer_restart(SmartComponent component, int Time_until_Elapsed)
        {
            if (!component.StateCache.ContainsKey("Timer"))
            {
                return;
            }

            (component.StateCache["Timer"] as Timer).Enabled = false;
            (component.StateCache["Timer"] as Timer).Interval = Time_until_Elapsed;
            (component.StateCache["Timer"] as Timer).Enabled = true;
        }

        /// <summary>
        /// Start timer by adding new timer into the statecache of the given smartcomponent and setting its timeinmillis.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="Time_until_Elapsed"></param>
        /// <param name="str_Mode"></param>
        private static void Timer_start(SmartComponent component, int Time_until_Elapsed, string str_Mode)
        {
            if (component == null)
            {
                return;
            }
            if (component.StateCache.ContainsKey("Timer"))
            {
                Timer_delete(component);
            }

            component.StateCache.Add("Timer", new Timer
            {
                Interval = Time_until_Elapsed
            });
            // Unknown modes delete the new timer again, so the only timers left are "Sim" or
            // "Load" ones.
            if (str_Mode == "Sim")
            {
                (component.StateCache["Timer"] as Timer).Elapsed += new ElapsedEventHandler((sender, e) => { OnTimedEvent_SimulationEmulator(sender, e, component); });
            }
            else if (str_Mode == "Load") // Load Timer
            {
                (component.StateCache["Timer"] as Timer).Elapsed += new ElapsedEventHandler((sender, e) => { OnTimedEvent_until_Loaded(sender, e, component); });
            }
            else
            {
                Timer_delete(component);
                return;
            }
            (component.StateCache["Timer"] as Timer).AutoReset = false;
            (component.StateCache["Timer"] as Timer).Enabled = true;
        }

        #endregion TIMER_HANDLING

        #region HELPER

        /// <summary>
        /// Array of all PrjObjects in List Array of Strings Mechanism name and MechLink name.
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="str_List_attachment_parents"></param>
        /// <param name="po_attachment_parents"></param>
        /// <returns></returns>
        private static ProjectObject[] ProjectObject_Array_of_attachment_parents(SmartComponent scParent, List<List<string>> str_List_attachment_parents, ProjectObject[] po_attachment_parents)
        {
            for (int idx_attach_parents = 0; idx_attach_parents < str_List_attachment_parents.Count; idx_attach_parents++)
            {
                bool b_ParentFound = false;
                foreach (Mechanism mech in scParent.Children.Where(c => c is Mechanism))
                {
                    if (mech.Name == str_List_attachment_parents[idx_attach_parents][0])
                    {
                        foreach (ProjectObject mechLink in mech.Children.Where(c => c is PartMechanismLink))
                        {
                            if (mechLink.Name == str_List_attachment_parents[idx_attach_parents][1])
                            {
                                po_attachment_parents[idx_attach_parents] = mechLink;
                                b_ParentFound = true;
                                break;
                            }
                        }
                    }
                    if (b_ParentFound)
                    {
                        break;
                    }
                }
            }
            return po_attachment_parents;
        }

        /// <summary>
        /// Array of all PrjObjects in List Array of Strings Child control names. 
        /// In Array not the control Names but the count of indexes may be following with "_" + i_idx_controlUnit
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="str_arry_attachment_childs"></param>
        /// <param name="po_attachment_childs"></param>
        /// <returns></returns>
        private static ProjectObject[,] ProjectObject_Array_of_attachment_childs(SmartComponent scParent, string[] str_arry_attachment_childs, ProjectObject[,] po_attachment_childs)
        {
            // Array of GraphicComponents filled and returned
            for (int idx_controlUnit = 0; idx_controlUnit < po_attachment_childs.GetLength(0); idx_controlUnit++)
            {
                string idx_controlUnit_suffix = "_" + idx_controlUnit.ToString();
                for (int idx_attach_child = 0; idx_attach_child < po_attachment_childs.GetLength(1); idx_attach_child++)
                {
                    foreach (ProjectObject gc_child in scParent.Children.Where(c => c is Mechanism || c is GraphicComponent))
                    {
                        if (gc_child.Name == str_arry_attachment_childs[idx_attach_child] + idx_controlUnit_suffix)
                        {
                            po_attachment_childs[idx_controlUnit, idx_attach_child] = gc_child;
                            break;
                        }
                    }
                }
            }
            return po_attachment_childs;
        }

        /// <summary>
        /// Function to search recursivly from a given ProjectObject downwards for GraphicComponents.
        /// </summary>
        /// <param name="projectObject"></param>
        /// <returns></returns>
        private static List<GraphicComponent> Find_GraphicComponentsRecursivlyDownward(ProjectObject projectObject)
        {
            List<GraphicComponent> listGraphicComponents = new List<GraphicComponent>();
            foreach (GraphicComponent graphicComponent in projectObject.GetGraphicComponents(false).ToArray())
            {
                listGraphicComponents.Add(graphicComponent);
                listGraphicComponents.AddRange(Find_GraphicComponentsRecursivlyDownward(graphicComponent));
            }
            return listGraphicComponents;
        }

        /// <summary>
        /// Event handler for searching the SmartComponent, attach the CADs to the MechLinks, loads the Joints
        /// and starting the Simulation Emulator
        /// important for Initialization because, not all SCs are available immediatly for all Mechanism Interupttimers
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e_args"></param>
        /// <param name="component"></param>
        private static void OnTimedEvent_until_Loaded(Object source, ElapsedEventArgs e_args, SmartComponent component)
        {
            bool b_found = false;
            Station station = Station.ActiveStation;
            bool StationIsLocked = StationOperation.Locked;
            bool StationIsLoading = Station.IsLoading;

            SmartComponent scParent = null;
            ProjectObject[] po_attachment_parents_CADs = new ProjectObject[Constants.STR_ARR_CADs_FingersNames.Length];
            ProjectObject[,] po_attachment_childs_CADs = null;

            PartMechanismLink[,] pml_ReferenceForSensors_Vacuum1 = new PartMechanismLink[Constants.AMOUNT_Mechanisms, Constants.AMOUNT_pml_ReferenceForSensors_Vacuum];
            PartMechanismLink[,] pml_ReferenceForSensors_Vacuum2 = new PartMechanismLink[Constants.AMOUNT_Mechanisms, Constants.AMOUNT_pml_ReferenceForSensors_Vacuum];
            bool b_ParentFound = false;

            // Search in the time until the Smartcomponent is loaded for the correct SmartComponent to reference
            if (station == null && !StationIsLoading && !StationIsLocked)
            {
                // The timer is disposed once no station exists and none is loading, which ends the
                // retry loop.
                Timer_delete(component);
                // Exit Method if SC is not available anymore, or not in a station anymore
                return;
            }
            if (station != null && !StationIsLoading && !StationIsLocked)
            {
                // Get ArrayStrVersions for estimation of Arraysize for Version Based saving of ToolData
                component.StateCache.TryGetValue("Versions_Fingers", out object arry_strVersions);
                string[] str_arry_versions = arry_strVersions as string[];

                // The child array is sized by the finger versions, so each version's CADs get
                // their own row of attachments.
                po_attachment_childs_CADs = new ProjectObject[str_arry_versions.Length, Constants.STR_ARR_CADs_FingersNames.Length];

                // search for the responding SmartComponent, which is unique marked with a statebased 
                // criteria in the Mechanism _HandBase.
                foreach (GraphicComponent gc_part in Find_GraphicComponentsRecursivlyDownward(station))
                {
                    b_found = false;
                    if (gc_part != null)
                    {
                        scParent = gc_part as SmartComponent;
                        if (scParent == null)
                        {
                            continue;
                        }
                        // helps though not the first SmartComponent will be cached as a Statecache Reference of another SmartCOmponent
                        if (scParent.Properties.Contains("Unique_Id_SC_SmartGripper") &&
                            scParent.Properties["Unique_Id_SC_SmartGripper"].Value.ToString() == "Flow_112358132134" &&
                            // behavior if only one SmartComponent is loaded,
                            // or more SmartComponents are Loaded and referencing the correct one, or
                            // sitation where no SmartComponents are loaded before, and its still LOADED or LIBRARYREPLACED, so referenced not for the first time
                            // means -> does refer itself.
                            ((i_LoadingAmount <= 1 ||
                            (i_LoadingAmount > 1 && scParent.Name == component.Name)) && !(
                                scParent.StateCache.ContainsKey("component") ||
                                component.StateCache.ContainsKey("scParent")))
                            )
                        {
                            b_found = true;

                            po_attachment_parents_CADs = ProjectObject_Array_of_attachment_parents(scParent, Constants.STR_ARR_MechLinks_FingersNames, po_attachment_parents_CADs);
                            foreach (ProjectObject po in po_attachment_parents_CADs)
                            {
                                if (po == null)
                                {
                                    b_found = false;
                                }
                            }
                            if (!b_found)
                            {
                                continue;
                            }

                            po_attachment_childs_CADs = ProjectObject_Array_of_attachment_childs(scParent, Constants.STR_ARR_CADs_FingersNames, po_attachment_childs_CADs);
                            foreach (ProjectObject po in po_attachment_childs_CADs)
                            {
                                if (po == null)
                                {
                                    b_found = false;
                                }
                            }
                            if (!b_found)
                            {
                                continue;
                            }

                            // Both vacuum sides use the HandBase link of mechanism 0 as their
                            // sensing reference.
                            string[,,] str_PossiblePrjObjForSensing = {
                            {
                                { Constants.STR_ARR_MechNames[0], "HandBase" }
                            }, {
                                { Constants.STR_ARR_MechNames[0], "HandBase" }
                            }};
                            // Every mechanism slot gets the same HandBase link, because the lookup
                            // above does not depend on idx_mech.
                            for (int idx_mech = 0; idx_mech < Constants.AMOUNT_Mechanisms; idx_mech++)
                            {
                                for (int idx_vacuum = 0; idx_vacuum < 2; idx_vacuum++)
                                {
                                    for (int idx_PossibleObject = 0; idx_PossibleObject < Constants.AMOUNT_pml_ReferenceForSensors_Vacuum; idx_PossibleObject++)
                                    {
                                        b_ParentFound = false;
                                        foreach (Mechanism mech in scParent.Children.Where(c => c is Mechanism))
                                        {
                                            if (mech.Name == str_PossiblePrjObjForSensing[idx_vacuum, idx_PossibleObject, 0])
                                            {
                                                foreach (ProjectObject mechLink in mech.Children.Where(c => c is PartMechanismLink))
                                                {
                                                    if (mechLink.Name == str_PossiblePrjObjForSensing[idx_vacuum, idx_PossibleObject, 1])
                                                    {
                                                        if (idx_vacuum == 0)
                                                        {
                                                            pml_ReferenceForSensors_Vacuum1[idx_mech, idx_PossibleObject] = mechLink as PartMechanismLink;
                                                        }
                                                        if (idx_vacuum == 1)
                                                        {
                                                            pml_ReferenceForSensors_Vacuum2[idx_mech, idx_PossibleObject] = mechLink as PartMechanismLink;
                                                        }
                                                        b_ParentFound = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (b_ParentFound)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            b_found = true;
                            // Array Nullchecks
                            for (int idx_mech = 0; idx_mech < Constants.AMOUNT_Mechanisms; idx_mech++)
                            {
                                if (pml_ReferenceForSensors_Vacuum1[idx_mech, 0] == null || pml_ReferenceForSensors_Vacuum2[idx_mech, 0] == null)
                                {
                                    b_found = false;
                                }
                            }

                            if (b_found)
                            {
                                break;
                            }
                        }
                    }
                    if (b_found)
                    {
                        break;
                    }
                }
            }

            // Attach and StateCache updates are marshalled to the main thread, because this
            // handler runs on a timer thread.
            RobotStudioAPI.RunOnMainThread(() =>
            {
                Initialize_SC(b_found, component, scParent, po_attachment_parents_CADs, po_attachment_childs_CADs,
                    pml_ReferenceForSensors_Vacuum1, pml_ReferenceForSensors_Vacuum2);
            });
        }

        /// <summary>
        /// Join via .Attach CADs with MechLinks based on Arrays of Prjobjs.
        /// </summary>
        /// <param name="po_attachment_parents_MechLinks"></param>
        /// <param name="po_attachment_childs_CADs"></param>
        private static void Attach_CADsToMechLinks(ProjectObject[] po_attachment_parents_MechLinks, ProjectObject[,] po_attachment_childs_CADs)
        {
            Matrix4 m4_nullMat = new Matrix4();

            // Every version row is attached to the same mechanism links, so switching versions
            // needs only a visibility change.
            for (int idx_controlUnit = 0; idx_controlUnit < po_attachment_childs_CADs.GetLength(0); idx_controlUnit++) // This is only the UnitCount, but for every Version
            {
                for (int idx_part = 0; idx_part < po_attachment_childs_CADs.GetLength(1); idx_part++)
                {
                    (po_attachment_parents_MechLinks[idx_part] as IAttachableParent).Attach(
                            po_attachment_childs_CADs[idx_controlUnit, idx_part] as IAttachableChild, false, m4_nullMat);
                }
            }
        }

        /// <summary>
        /// Finalize Initialization of the SmartComponen by setting all statecach references.
        /// </summary>
        /// <param name="b_found"></param>
        /// <param name="component"></param>
        /// <param name="scParent"></param>
        /// <param name="po_attachment_childs_CADs"></param>
        private static void Initialize_SC(bool b_found, SmartComponent component, SmartComponent scParent, ProjectObject[] po_attachment_parents_CADs, ProjectObject[,] po_attachment_childs_CADs,
            PartMechanismLink[,] pml_ReferenceForSensors_Vacuum1, PartMechanismLink[,] pml_ReferenceForSensors_Vacuum2)
        {
            if (scParent == null || scParent.StateCache.ContainsKey("component"))
            {
                b_found = false;
            }
            if (component.StateCache.ContainsKey("component"))
            {
                b_found = false;
            }
            if (component.StateCache.ContainsKey("scParent"))
            {
                b_found = false;
            }
            if (!component.StateCache.TryGetValue("meA", out object obj_mechs))
            {
                b_found = false;
            }
            Station station = Station.ActiveStation;
            bool StationIsLocked = StationOperation.Locked;
            bool StationIsLoading = Station.IsLoading;

            if (station == null || StationIsLoading || StationIsLocked)
            {
                b_found = false;
            }

            // A missing part or a busy station re-arms the load timer instead of failing, so
            // linking retries every UpdateTime_Loading ms.
            if (!b_found)
            {
                // still Loading the Station, wait longer.
                Timer_restart(component, UpdateTime_Loading);
                return;
            }

            // These two cross-references mark the pair as linked. OnTimedEvent_until_Loaded skips
            // any component that already holds one of them.
            component.StateCache.Add("scParent", scParent);
            scParent.StateCache.Add("component", component);

            // Load complete/load LibraryReplaced
            // Parts and Settings for mechanism

            // - Find Mechanisms in SmartComponent and saves evaluated Mechanism in array. -
            IEnumerable<ProjectObject> projOMechs = scParent.Children.Where(c => c is Mechanism);

            Mechanism[] mec_Arry_mech = new Mechanism[Constants.AMOUNT_Mechanisms];
            for (int idx_mech = 0; idx_mech < Constants.AMOUNT_Mechanisms; idx_mech++)
            {
                mec_Arry_mech[idx_mech] = projOMechs.Where(c => c.Name.Contains(Constants.STR_ARR_MechNames[idx_mech])).FirstOrDefault() as Mechanism;
                // This throws if a mechanism name is not found, because FirstOrDefault then yields
                // null.
                mec_Arry_mech[idx_mech].DisconnectFromLibrary();
            }

            // - Register event, procedure of event and declaration of the event end with a bracket -
            mec_Arry_mech[0].JointValuesChanged += new EventHandler((sender, e) => { OnMechanismJointValueChanged(sender, e, scParent); });

            // - Save aquired Mechanisms to StateCache for later use. -
            if (scParent.StateCache.ContainsKey("meA"))
            {
                scParent.StateCache["meA"] = mec_Arry_mech;
            }
            else
            {
                scParent.StateCache.Add("meA", mec_Arry_mech);
            }



            // attach CADs to the MechLinks in the statecache, which are Referenced by the Bases of the Mechanisms.
            double[] d_arry_SavedPos = new double[Constants.AMOUNT_Joints_SG];
            for (int idx_Joint = 0; idx_Joint < Constants.AMOUNT_Joints_SG; idx_Joint++)
            {
                d_arry_SavedPos[idx_Joint] = (double)component.Properties["FingerPosition"].Value;
            }

            // reset Position of mechanism before attaching
            for (int idx_mech = 0; idx_mech < Constants.AMOUNT_Mechanisms; idx_mech++)
            {
                mec_Arry_mech[idx_mech].SetJointValues(mec_Arry_mech[idx_mech].GetHomePosition(), false);
            }

            // call the ".Attach" method on GraphicComponents.
            Attach_CADsToMechLinks(po_attachment_parents_CADs, po_attachment_childs_CADs);

            // set position back to previous position after attaching
            for (int idx_mech = 0; idx_mech < Constants.AMOUNT_Mechanisms; idx_mech++)
            {
                mec_Arry_mech[idx_mech].SetJointValues(d_arry_SavedPos, false);
            }

            // Add variables for handling PROGRAMCONTROL on Simulation Move
            scParent.StateCache.Add("mtt", 0.0);
            scParent.StateCache.Add("mtr", 0.0);
            scParent.StateCache.Add("meT", new double[Constants.AMOUNT_Joints_SG]);

            // Save MechLinks, of both sides
            PartMechanismLink[] pml_Arry_RefSensor1 = new PartMechanismLink[Constants.AMOUNT_pml_ReferenceForSensors_Vacuum];
            pml_Arry_RefSensor1[0] = pml_ReferenceForSensors_Vacuum1[0, 0];

            PartMechanismLink[] pml_Arry_RefSensor2 = new PartMechanismLink[Constants.AMOUNT_pml_ReferenceForSensors_Vacuum];
            pml_Arry_RefSensor2[0] = pml_ReferenceForSensors_Vacuum2[0, 0];

            scParent.StateCache.Add("gcLrfsF_I", pml_ReferenceForSensors_Vacuum1);
            // Both keys start with the vacuum 1 links. The HM_SwitchCADsVersionForPart calls below
            // store the finger sense-plane lists under these keys, and SG_SensedAt_Fingers expects
            // those lists.
            scParent.StateCache.Add("gcLrfsF_O", pml_ReferenceForSensors_Vacuum1);

            scParent.StateCache.Add("AS_F", new AttachmentData());

            scParent.StateCache.Add("pmlArfSV_1", pml_Arry_RefSensor1);
            scParent.StateCache.Add("pmlArfSV_2", pml_Arry_RefSensor2);
            scParent.StateCache.Add("AS_V_1", new AttachmentData());
            scParent.StateCache.Add("AS_V_2", new AttachmentData());

            scParent.StateCache.Add("cac", 0);

            // Set Target and Mechanism to variable
            SG_SetNewMechTarget(scParent, null);

            // Use OnPropertyChange methods - detected happens at runtime of SimulationStart - or use the Defined Target. - crash if station not exists.
            SG_Switch_Mechanism(scParent,
                Index_for_MechName((string)scParent.Properties["SmartGripper_Model"].Value),
                Index_for_MechName((string)scParent.Properties["SmartGripper_Model"].Value));
            foreach (string str_PartName in Constants.STR_ARR_CADsPartNames)
            {
                if (scParent.StateCache.ContainsKey("Versions_" + str_PartName))
                {
                    scParent.StateCache["Versions_" + str_PartName] = component.StateCache["Versions_" + str_PartName];
                }
                else
                {
                    scParent.StateCache.Add("Versions_" + str_PartName, component.StateCache["Versions_" + str_PartName]);
                }

                int i_CAD_idx_act = HM_GetVersionsIdx_for_PartNameAndVersionName(
                        scParent, str_PartName, (string)scParent.Properties["Version_" + str_PartName].Value);
                if (i_CAD_idx_act < 0)
                {
                    i_CAD_idx_act = 0;
                }
                HM_SwitchCADsVersionForPart(scParent, str_PartName, i_CAD_idx_act, i_CAD_idx_act);
            }
            scParent.DisconnectFromLibrary();

            // Add Callback methods for Export/Save and Undo/Redo, to restore Smartcomponent structure + UserInputProperties
            Project prj_active = station;
            // Remove the handlers of an earlier initialization, so each undo/redo re-initializes once.
            if (dict_ProjectHandlers.TryGetValue(scParent, out EventHandler[] eh_arry_old))
            {
                prj_active.Saving -= BeforeSaveCallback;
                prj_active.Saved -= eh_arry_old[0];
                Project.UndoContext.Undone -= eh_arry_old[1];
                Project.UndoContext.Redone -= eh_arry_old[1];
            }
            EventHandler eh_saved = new EventHandler((sender, e) =>
            {
                AfterSaveCallback(sender, e, scParent);
            });
            EventHandler eh_undoContext = new EventHandler((sender, e) =>
            {
                OnUndoContext(sender, e, scParent);
            });
            dict_ProjectHandlers[scParent] = new EventHandler[] { eh_saved, eh_undoContext };
            prj_active.Saving += BeforeSaveCallback;
            prj_active.Saved += eh_saved;
            Project.UndoContext.Undone += eh_undoContext;
            Project.UndoContext.Redone += eh_undoContext;

            scParent.IOSignals["ReInitialization_Enabled"].Value = 0;
            // Disconnect SmartComponent in StationLogic until a supported robot is found.
            Do_StationLogic_Connection(scParent, true);

            Update_SC_StateCache_SG_Detached_Storage(scParent, true);
            scParent.UIVisible = true;
            // This balances the increment in SC_Initialization, so the counter tracks components
            // that are still waiting to link.
            i_LoadingAmount--;

            Timer_delete(component);

            if (Convert.ToInt32(component.IOSignals["di_EmulateJustDuringSim"].Value) == 0)
            {
                StartSimulationEmulator(scParent);
            }
        }

        /// <summary>
        /// Starting Simulation Emulator, if the SmartComponent is not detecting SimulationState,
        /// e.g. when only used IRC5 VirtualController in a Station.
        /// </summary>
        /// <param name="scParent"></param>
        private static void StartSimulationEmulator(SmartComponent scParent)
        {
            if (!scParent.StateCache.ContainsKey("SimEmulRestartEnabled"))
            {
                scParent.StateCache.Add("SimEmulRestartEnabled", true);
            }
            if (scParent.StateCache.ContainsKey("LOT"))
            {
                scParent.StateCache.Remove("LOT");
            }
            // Set time of creation in milliseconds
            scParent.StateCache.Add("LOT", DateTimeOffset.Now.ToUnixTimeMilliseconds());
            // "LOT" is reset to now before the timer starts, so the first tick does not count time
            // since an older stamp.
            Timer_start(scParent, (int)Simulator.Resolution, "Sim");
        }

        /// <summary>
        /// Stopping simulation emulator by removing LOT variable.
        /// </summary>
        /// <param name="scParent"></param>
        private static void StopSimulationEmulator(SmartComponent scParent)
        {
            // Without "LOT" the emulator tick returns early, which pauses emulation.
            lock (scParent.StateCache)
            {
                scParent.StateCache.Remove("LOT");
            }
        }

        /// <summary>
        /// Removing a Graphiccomponent from a given parent, not dependend on the parent type.
        /// </summary>
        /// <param name="gc"></param>
        /// <param name="po_parent"></param>
        private static void RemoveGraphicComponentFromParent(GraphicComponent gc, ProjectObject po_parent)
        {
            IHasGraphicComponents IHasGrapObj_curr = po_parent as IHasGraphicComponents;

            if (IHasGrapObj_curr is Mechanism)
            {
                (IHasGrapObj_curr as Mechanism).AdditionalComponents.Remove(gc, false);
            }
            else if (IHasGrapObj_curr != null)
            {
                IHasGrapObj_curr.GraphicComponents.Remove(gc, false);
            }
        }

        /// <summary>
        /// Set the Parent of a GraphicComponent to a given Parent, not dependent if its mech or something else.
        /// </summary>
        /// <param name="po_parent"></param>
        /// <param name="gc"></param>
        private static void SetParentOfGraphicComponent(ProjectObject po_parent, GraphicComponent gc)
        {
            IHasGraphicComponents IHasGrapObj_curr = po_parent as IHasGraphicComponents;
            Mechanism mech_curr = IHasGrapObj_curr as Mechanism;
            if (mech_curr != null)
            {
                mech_curr.AdditionalComponents.Add(gc);
            }
            else
            {
                IHasGrapObj_curr.GraphicComponents.Add(gc);
            }
        }

        /// <summary>
        /// Re Initialize the SmartComponent after deleting the statecache and readd all the components.
        /// Used for some Undo/Redo Contextes.
        /// </summary>
        /// <param name="component"></param>
        private static void ReInitialze_SC(SmartComponent component, bool b_removeBevore = true)
        {
            if (component == null)
            {
                return;
            }
            SmartComponent sc_LinkedComponent = component;
            SmartComponent scParent = Get_scParent_from_component(component);
            if (scParent == null)
            {
                sc_LinkedComponent = Get_component_from_scParent(component);
                scParent = component;
            }

            // get references of currently selected Version in the SmartComponent

            Mechanism[] mec_arry_current = null;
            if (scParent.StateCache.TryGetValue("meA", out object obj_mechs))
            {
                mec_arry_current = obj_mechs as Mechanism[];
            }
            ProjectObject[] PrjObj_arry_allChildren = null;

            // Only the CADs of the last part name are kept, because each pass overwrites the
            // array.
            foreach (string str_PartName in Constants.STR_ARR_CADsPartNames)
            {
                PrjObj_arry_allChildren = SG_Get_All_CAD_Children_For_PartName(scParent, str_PartName);
            }

            // Clear Statecache to reset conditions from loading now
            if (sc_LinkedComponent != null)
            {
                sc_LinkedComponent.StateCache.Clear();
            }
            scParent.StateCache.Clear();

            // - set visibility of smart component parent to false while Load Library, preventing moving of Parts.
            scParent.UIVisible = false;

            // loading in Undo/Redo Context, SmartComponents reinitialization should handle save undo/redo of changes of UI Properties.
            Station StationNow = Station.ActiveStation;
            if (StationNow != null && b_removeBevore)
            {

                // Move all to intern structure
                Matrix4 m4_NullMatrix = new Matrix4();

                // Save current Parent
                ProjectObject po_parentNow = scParent.Parent;
                GraphicComponent gc_temp = null;
                var l_Children = scParent.Children.Where(c => c.Parent == scParent).ToList();
                List<ProjectObject> listPo_ChildrenToMove = new List<ProjectObject>();
                foreach (ProjectObject po_child in l_Children)
                {
                    // save only the children of scParent, which are not the Mech and not the CADs
                    bool b_addToList = true;
                    if (mec_arry_current != null)
                    {
                        foreach (Mechanism mech_curr in mec_arry_current)
                        {
                            if (po_child == mech_curr)
                            {
                                b_addToList = false;
                                break;
                            }
                        }
                    }
                    if (PrjObj_arry_allChildren != null)
                    {
                        foreach (ProjectObject po_curr in PrjObj_arry_allChildren)
                        {
                            if (po_child == po_curr)
                            {
                                b_addToList = false;
                                break;
                            }
                        }
                    }


                    if (b_addToList)
                    {

                        listPo_ChildrenToMove.Add(po_child);

                    }

                }

                if (listPo_ChildrenToMove != null && listPo_ChildrenToMove.Count > 0)
                {
                    ProjectObject[] po_childrenToMove = listPo_ChildrenToMove.ToArray();

                    // First remove all
                    foreach (ProjectObject po_child in po_childrenToMove)
                    {
                        gc_temp = po_child as GraphicComponent;
                        if (gc_temp != null)
                        {
                            RemoveGraphicComponentFromParent(gc_temp, scParent);
                        }
                    }
                    // Then Add all to the parent
                    foreach (ProjectObject po_child in po_childrenToMove)
                    {
                        gc_temp = po_child as GraphicComponent;
                        if (gc_temp != null)
                        {
                            SetParentOfGraphicComponent(po_parentNow, gc_temp);
                        }
                    }
                }

                // Save/Get Attachments in Station
                Matrix4 m4_gp = scParent.Transform.GlobalMatrix;
                // The attachments of the component are recorded and detached first, then
                // re-attached once it is back in the station.
                Attachment[] att_att2scParent = StationNow.Attachments.Where(c => c.AttachmentChild == scParent).ToArray();
                foreach (Attachment att_curr in att_att2scParent)
                {
                    try
                    {
                        (att_curr.AttachmentParent as IAttachableParent).Detach(att_curr.AttachmentChild as IAttachableChild);
                    }
                    catch
                    {
                        Logger.AddMessage(new LogMessage("Warning: Attachment not deleted: " + att_curr.ToString()));
                    }
                }

                // clean up outside structure
                RemoveGraphicComponentFromParent(scParent, po_parentNow);
                StationNow.GraphicComponents.Remove(scParent);

                // move back the SmartComponent into the Station to do replacement on Undo Context
                StationNow.GraphicComponents.Add(scParent);
                // The global pose is restored after the re-add, because adding to the station can
                // change the transform.
                scParent.Transform.GlobalMatrix = m4_gp;
                if (scParent.Parent != po_parentNow)
                {
                    SetParentOfGraphicComponent(po_parentNow, scParent);
                }

                foreach (Attachment att_curr in att_att2scParent)
                {
                    try
                    {
                        (att_curr.AttachmentParent as IAttachableParent).Attach(att_curr.AttachmentChild as IAttachableChild, false, m4_NullMatrix);
                    }
                    catch
                    {
                        Logger.AddMessage(new LogMessage("Warning: Attachment not created: " + att_curr.ToString()));
                    }
                }
            }

            scParent.InitializeCodeBehind();
        }

        /// <summary>
        /// Ran when Undo/Redo-ing Changesin the RobotStudio, for resetting Variables for moving with MECHSpeed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e_args"></param>
        /// <param name="scParent"></param>
        private static void OnUndoContext(object source, EventArgs e_args, SmartComponent scParent)
        {
            // b_removeBevore is false here, so undo and redo only rebuild the cache and do not
            // move the component.
            ReInitialze_SC(scParent, false);
        }

        /// <summary>
        /// Executes before a save event starts, if more than one projects is opened, this may
        /// reinitialize the SmartComponent BUG_001
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private static void BeforeSaveCallback(object o, EventArgs e)
        {
            Amount_SavingStarted++;
        }

        /// <summary>
        /// After a save event is finished, the SmartComponent Execution can
        /// be started again.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e_args"></param>
        /// <param name="scParent"></param>
        private static void AfterSaveCallback(object o, EventArgs e_args, SmartComponent scParent)
        {
            Amount_SavingStarted--;
            Station station = Station.ActiveStation;
            if (station != null && scParent != null && scParent.ContainingProject != null && Amount_SavingStarted == 0)
            {
                // The emulator restarts only after the last of any overlapping saves has finished.
                Timer_start(scParent, 1000, "Sim");
            }
        }

        /// <summary>
        /// Update StateCache for saving a ProjectObject for Version AttachableTo_Fingers
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="po"></param>
        private static void Update_SC_StateCache_AttachableTo_Fingers(SmartComponent scParent, ProjectObject po)
        {
            if (!scParent.StateCache.ContainsKey("AaT_F"))
            {
                scParent.StateCache.Add("AaT_F", po);
                return;
            }

            scParent.StateCache["AaT_F"] = po;
        }

        /// <summary>
        /// Returns ProjectObject of an Updated state of SmartComponent Version AttachableTo_Fingers Statecache,
        /// null if not found.
        /// </summary>
        /// <returns></returns>
        private static ProjectObject Get_PrjObjFrom_SC_StateCache_AttachableTo_Fingers(SmartComponent scParent)
        {
            if (!scParent.StateCache.ContainsKey("AaT_F"))
            {
                return null;
            }
            return scParent.StateCache["AaT_F"] as ProjectObject;
        }

        /// <summary>
        /// Update StateCache for saving a ProjectObject for Version AttachableTo_Vacuum1
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="po"></param>
        private static void Update_SC_StateCache_AttachableTo_Vacuum1(SmartComponent scParent, ProjectObject po)
        {
            if (!scParent.StateCache.ContainsKey("AaT_V_1"))
            {
                scParent.StateCache.Add("AaT_V_1", po);
                return;
            }

            scParent.StateCache["AaT_V_1"] = po;

        }

        /// <summary>
        /// Returns ProjectObject of an Updated state of SmartComponent Version AttachableTo_Vacuum1 Statecache,
        /// null if not found.
        /// </summary>
        /// <returns></returns>
        private static ProjectObject Get_PrjObjFrom_SC_StateCache_AttachableTo_Vacuum1(SmartComponent scParent)
        {
            if (!scParent.StateCache.ContainsKey("AaT_V_1"))
            {
                return null;
            }
            return scParent.StateCache["AaT_V_1"] as ProjectObject;
        }

        /// <summary>
        /// Update StateCache for saving a ProjectObject for Version AttachableTo_Vacuum2
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="po"></param>
        private static void Update_SC_StateCache_AttachableTo_Vacuum2(SmartComponent scParent, ProjectObject po)
        {
            if (!scParent.StateCache.ContainsKey("AaT_V_2"))
            {
                scParent.StateCache.Add("AaT_V_2", po);
                return;
            }

            scParent.StateCache["AaT_V_2"] = po;

        }

        /// <summary>
        /// Returns ProjectObject of an Updated state of SmartComponent Version AttachableTo_Vacuum2 Statecache,
        /// null if not found.
        /// </summary>
        /// <returns></returns>
        private static ProjectObject Get_PrjObjFrom_SC_StateCache_AttachableTo_Vacuum2(SmartComponent scParent)
        {
            if (!scParent.StateCache.ContainsKey("AaT_V_2"))
            {
                return null;
            }

            return scParent.StateCache["AaT_V_2"] as ProjectObject;
        }

        /// <summary>
        /// Check sensing for the closest GraphicComponents Collision at the Fingers with LRFs and update 
        /// StateCache for saving a ProjectObject and SmartComponentProperty for Version AttachableTo_Fingers
        /// </summary>
        /// <param name="scParent"></param>
        private static void SG_SensedAt_Fingers(SmartComponent scParent)
        {
            // does not work within a thread
            if (Station.ActiveStation == null)
            {
                return;
            }
            if (!scParent.StateCache.ContainsKey("gcLrfsF_I"))
            {
                return;
            }
            if (!scParent.StateCache.ContainsKey("gcLrfsF_O"))
            {
                return;
            }

            // Housekeeping -> Variables used
            List<GraphicComponent>[] gcList_SensePlanes_Children_in = scParent.StateCache["gcLrfsF_I"] as List<GraphicComponent>[];
            List<GraphicComponent>[] gcList_SensePlanes_Children_out = scParent.StateCache["gcLrfsF_O"] as List<GraphicComponent>[];


            // Storing value for later decision which CollisionDetector to use for attaching/detaching the GraphicComponent
            List<ProjectObject>[] listPo_closestCollisionPart = {
            new List<ProjectObject>(),
            new List<ProjectObject>()
            };
            List<ProjectObject>[] listPo_closestIntersect = {
            new List<ProjectObject>(),
            new List<ProjectObject>()
            };
            // Start intersection detection

            // iterate throw all CADsPartNames
            for (int idx_cad = 0; idx_cad < 2; idx_cad++)
            {
                foreach (GraphicComponent gc_SensePlane in gcList_SensePlanes_Children_in[idx_cad])
                {
                    if (CollisionDetector.CheckCollision(gc_SensePlane, null, 0, DetectableUsage.GraphicComponent, false, true, out Part part_temp, out Part detectedPart) == CollisionType.Collision)
                    {
                        listPo_closestCollisionPart[idx_cad].Add(detectedPart);
                    }
                    else
                    {
                        listPo_closestCollisionPart[idx_cad].Add(null);
                    }
                }

                foreach (GraphicComponent gc_SensePlane in gcList_SensePlanes_Children_out[idx_cad])
                {
                    if (CollisionDetector.CheckCollision(gc_SensePlane, null, 0, DetectableUsage.GraphicComponent, false, true, out Part part_temp, out Part detectedPart) == CollisionType.Collision)
                    {
                        listPo_closestIntersect[idx_cad].Add(detectedPart);
                    }
                    else
                    {
                        listPo_closestIntersect[idx_cad].Add(null);
                    }
                }
            }

            // then evaluate alignment and save part to use it for attaching and if detecting back detaching it
            List<ProjectObject> listPo_relevant_PrjObj = new List<ProjectObject>();
            for (int idx_cad = 0; idx_cad < listPo_closestCollisionPart.Length; idx_cad++)
            {
                List<ProjectObject> listPo_temp = listPo_closestCollisionPart[idx_cad].ToList();
                if (listPo_temp != null)
                {
                    // do not detect same parts then sense
                    listPo_temp.RemoveAll(item => item == null);
                }

                // get Part which most appeared
                int i_max_appearance = 0;
                ProjectObject po_checking = null;
                ProjectObject po_mostAppearedParent = null;
                if (listPo_temp != null)
                {
                    // The object hit most often is chosen; on a tie the one found first wins.
                    while (listPo_temp.Count != 0)
                    {
                        po_checking = listPo_temp[0];
                        int appearance = listPo_temp.Where(item => item == po_checking).Count();
                        if (appearance > i_max_appearance)
                        {
                            po_mostAppearedParent = listPo_temp[0];
                            i_max_appearance = appearance;
                        }
                        //if it is not the most hit object add it to the intersecting parts
                        listPo_temp.RemoveAll(item => item == po_checking);
                    }
                }
                listPo_relevant_PrjObj.Add(po_mostAppearedParent);
            }

            for (int idx_cad = 0; idx_cad < listPo_closestIntersect.Length; idx_cad++)
            {
                List<ProjectObject> listPo_temp = listPo_closestIntersect[idx_cad].ToList();
                if (listPo_temp != null)
                {
                    // do not detect same parts then sense
                    listPo_temp.RemoveAll(item => item == null);
                }

                // get Part which most appeared
                int i_max_appearance = 0;
                ProjectObject po_checking = null;
                ProjectObject po_mostAppearedParent = null;
                if (listPo_temp != null)
                {
                    while (listPo_temp.Count != 0)
                    {
                        po_checking = listPo_temp[0];
                        int appearance = listPo_temp.Where(item => item == po_checking).Count();
                        if (appearance > i_max_appearance)
                        {
                            po_mostAppearedParent = listPo_temp[0];
                            i_max_appearance = appearance;
                        }
                        //if it is not the most hit object add it to the intersecting parts
                        listPo_temp.RemoveAll(item => item == po_checking);
                    }
                }
                listPo_relevant_PrjObj.Add(po_mostAppearedParent);
            }

            // ProjectObject/GraphicComponent to save incoming ProjectObject/GraphicComponent 
            if (listPo_relevant_PrjObj[0] != null && listPo_relevant_PrjObj[0] == listPo_relevant_PrjObj[1])
            {
                if ((string)scParent.Properties["Detected_object_near_the_Fingers"].Value != listPo_relevant_PrjObj[0].Name)
                {
                    Update_SC_StateCache_AttachableTo_Fingers(scParent, listPo_relevant_PrjObj[0]);
                    Update_SC_SensorProperties_Fingers(scParent, listPo_relevant_PrjObj[0].Name);
                }
            }
            else if (listPo_relevant_PrjObj[2] != null && listPo_relevant_PrjObj[2] == listPo_relevant_PrjObj[3])
            {
                if ((string)scParent.Properties["Detected_object_near_the_Fingers"].Value != listPo_relevant_PrjObj[2].Name)
                {
                    Update_SC_StateCache_AttachableTo_Fingers(scParent, listPo_relevant_PrjObj[2]);
                    Update_SC_SensorProperties_Fingers(scParent, listPo_relevant_PrjObj[2].Name);
                }
            }
            else if ((string)scParent.Properties["Detected_object_near_the_Fingers"].Value != "")
            {
                Update_SC_StateCache_AttachableTo_Fingers(scParent, null);
                Update_SC_SensorProperties_Fingers(scParent, "");
            }
        }

        /// <summary>
        /// Updated the SCProperty of the Gripper, which Object close to it
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="str_newValue"></param>
        private static void Update_SC_SensorProperties_Fingers(SmartComponent scParent, string str_newValue)
        {
            RobotStudioAPI.RunOnMainThread(() =>
            {
                scParent.Properties["Detected_object_near_the_Fingers"].Value = str_newValue;
            });
        }

        /// <summary>
        /// Referenced method of Mechanism JointValueChangedEvent,
        /// use methods update only from here!
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e_args"></param>
        /// <param name="scParent"></param>
        private static void OnMechanismJointValueChanged(object source, EventArgs e_args, SmartComponent scParent)
        {
            Mechanism src_mechanism = source as Mechanism;
            double[] d_joint = src_mechanism.GetJointValues();

            src_mechanism.GetJointLimits(out double[] d_jointLowerLimit, out double[] d_jointUpperLimit);

            for (int idx = 0; idx < d_joint.Length; idx++)
            {
                if (d_joint[idx] < d_jointLowerLimit[idx])
                {
                    d_joint[idx] = d_jointLowerLimit[idx];
                }
                if (d_joint[idx] > d_jointUpperLimit[idx])
                {
                    d_joint[idx] = d_jointUpperLimit[idx];
                }
                // The threshold of 0.00001 keeps tiny float differences from rewriting the
                // property, which would raise change events again.
                if (Math.Abs((double)scParent.Properties["FingerPosition"].Value - d_joint[idx]) > 0.00001)
                {
                    // Reason it is Property.Value based: Because otherwise position gets lost in the time between "go_hand_ActualPosition.Value - d_zero = d_joint")
                    scParent.Properties["FingerPosition"].Value = d_joint[idx];
                }
                if (Math.Abs((double)scParent.Properties["FingerPosition_Slider"].Value - d_joint[idx]) > 0.00001)
                {
                    scParent.Properties["FingerPosition_Slider"].Value = d_joint[idx];
                }

                // Position and zero are scaled by 10000 and truncated to integers before
                // subtracting. For example, a joint of 0.0125 with zero 0 reports 125.
                int i_ActualPosition = (int)((d_joint[idx]) * 10000);
                int i_Zero = (int)((double)scParent.Properties["Calibrated_Zero"].Value * 10000);
                int i_ActualDifferenceToZero = i_ActualPosition - i_Zero;

                // The reported position is clamped to 0..250, the same range that Connect writes
                // as hand_MaxPosition.
                if (i_ActualDifferenceToZero > 250)
                {
                    i_ActualDifferenceToZero = 250;
                }
                if (i_ActualDifferenceToZero < 0)
                {
                    i_ActualDifferenceToZero = 0;
                }
                if (i_ActualDifferenceToZero != Convert.ToInt32(scParent.IOSignals["go_hand_ActualPosition"].Value))
                {
                    scParent.IOSignals["go_hand_ActualPosition"].Value = i_ActualDifferenceToZero;
                }
            }
        }

        /// <summary>
        /// Finalize means the SmartComponent executed the setting of its values, 
        /// and has to do its states with its IOOutputs.
        /// </summary>
        /// <param name="scParent"></param>
        private static void HM_FinalizeExecution(SmartComponent scParent)
        {
            // Set Joints for Gripper

            if (!scParent.StateCache.TryGetValue("meA", out object obj_Mechs))
            {
                return;
            }
            Mechanism[] mech_arry_mechanisms = obj_Mechs as Mechanism[];

            if (!scParent.StateCache.TryGetValue("meT", out object obj_Target))
            {
                return;
            }
            double[] d_arry_MechTarget = obj_Target as double[];

            if (d_arry_MechTarget != null)
            {
                RobotStudioAPI.RunOnMainThread(() =>
                {
                    HM_Mechs_SetAllJointValues(scParent, mech_arry_mechanisms, d_arry_MechTarget);
                });
            }

            // Reset target/stop of gripper
            int i_Sysstate = Convert.ToInt32(scParent.IOSignals["go_hand_SysState"].Value);
            double[] d_arry_Target = new double[Constants.AMOUNT_Joints_SG];
            // A stopped or continued move reports GripSuccess (6) and sets a new target.
            if (i_Sysstate == Constants.IDX_REF_SIGSUB_STATE_do_GRIPMOVEOUTWARDIN)
            {
                scParent.IOSignals["go_hand_SysState"].Value = Constants.IDX_REF_SIGSUB_STATE_do_ACTIONCOMPLETED; // GripSuccess Updates physical button Foci
                d_arry_Target[0] = 0; // Set back to idle
                SG_SetNewMechTarget(scParent, d_arry_Target);
            }
            else if (i_Sysstate == Constants.IDX_REF_SIGSUB_STATE_do_GRIPMOVEINWARDOUT)
            {
                scParent.IOSignals["go_hand_SysState"].Value = Constants.IDX_REF_SIGSUB_STATE_do_ACTIONCOMPLETED; // GripSuccess Updates physical button Foci
                d_arry_Target[0] = 0.025; // Set back to idle
                SG_SetNewMechTarget(scParent, d_arry_Target);
            }
            else
            {
                SG_SetNewMechTarget(scParent, null);
            }
        }

        /// <summary>
        /// TimeStep method for model behaviour, executes each attach/detach behaviour,
        /// sensing, movement, 
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="d_timestep_length_ms"></param>
        private static void OnTimeStep_ExecutionHandling(SmartComponent scParent, double d_timestep_length_ms)
        {
            Station station = Station.ActiveStation;
            bool b_duringSimulation = false;
            // While a save is in progress the flag stays false, so the step does nothing.
            if (Amount_SavingStarted == 0)
            {
                if (station == null)
                {
                    return;
                }

                if (Simulator.State != SimulationState.Stopping)
                {
                    b_duringSimulation = true;
                }
            }

            double d_movementTime_ms = 0;
            if (!scParent.StateCache.TryGetValue("mtr", out object obj_mtr))
            {
                b_duringSimulation = false;
            }
            else
            {
                d_movementTime_ms = (double)obj_mtr;
            }

            if (b_duringSimulation)
            {
                // Reset Parameter-ActualSpeed for Acceleration handling
                // thus if its changed in the given time it works else reset it.
                if (!scParent.StateCache.TryGetValue("meT", out object obj_Target))
                {
                    return;
                }
                double[] d_Arry_Target = obj_Target as double[];
                if (d_Arry_Target != null)
                {
                    if (Convert.ToInt32(scParent.IOSignals["go_hand_ActualSpeed"].Value) != Convert.ToInt32(scParent.IOSignals["gi_hand_MaxSpeed"].Value))
                    {
                        // e.g. when manually changing speed or gripper position during simulation
                        // Update speed only if there is a change.
                        scParent.IOSignals["go_hand_ActualSpeed"].Value = Convert.ToInt32(scParent.IOSignals["gi_hand_MaxSpeed"].Value);
                    }
                    // Once less than one simulator resolution remains, the joints snap to the
                    // target instead of taking another fractional step.
                    if (d_movementTime_ms < Simulator.Resolution)
                    {
                        //Finish execution - Set Jointvalues to target, stop executing by returning nulltarget etc.
                        HM_FinalizeExecution(scParent);
                    }
                    else
                    {
                        // Move the joints proportionally towards the target for the given timestep

                        if (!scParent.StateCache.TryGetValue("meA", out object obj_Mechs))
                        {
                            return;
                        }
                        Mechanism[] mech_arry_mechanisms = obj_Mechs as Mechanism[];

                        // Each step covers step length over remaining time of the remaining
                        // distance, so the fingers arrive linearly. For example, with 1000 ms left
                        // and a 24 ms step they close 2.4 % of the gap.
                        double d_fact = 1 / d_movementTime_ms;

                        double[] d_arr_jointCurrent = mech_arry_mechanisms[0].GetJointValues();
                        for (int idx_dof = 0; idx_dof < d_arr_jointCurrent.Length; idx_dof++)
                        {
                            double d_movement = (d_Arry_Target[idx_dof] - d_arr_jointCurrent[idx_dof]) * d_fact;
                            d_arr_jointCurrent[idx_dof] += d_movement * d_timestep_length_ms;
                        }

                        // The stepped joint values replace the target only locally; the cached
                        // "meT" target stays the same for the next step.
                        d_Arry_Target = d_arr_jointCurrent.ToArray();

                        // update time of Movement and
                        scParent.StateCache["mtr"] = d_movementTime_ms - d_timestep_length_ms;

                        RobotStudioAPI.RunOnMainThread(() =>
                        {
                            HM_Mechs_SetAllJointValues(scParent, mech_arry_mechanisms, d_Arry_Target);
                        });
                    }
                }
                else
                {
                    if (Convert.ToInt32(scParent.IOSignals["go_hand_ActualSpeed"].Value) != 0)
                    {
                        // e.g. when manually changing speed or gripper position during simulation
                        // Update speed only if there is a change.
                        scParent.IOSignals["go_hand_ActualSpeed"].Value = 0;
                    }
                }

                // Checks for closest object at the vacuums and sets/saves it for later use
                SG_Get_PrjObjArry_From_IntelliSense_MostRealisticPrjObjToAttach_BothVacuums(scParent);

                // After setting the Vacuums to go_positions and before atomatically detaching the Fingers a second time.
                // Especially important for Vacuum Detaching
                Vacuum_AttachDetach_Handling(scParent);
            }
        }

        /// <summary>
        /// Switch case for Fingers/Hand and PMLink of Mechanism to attach/detach gripping object.
        /// Unused properties canceled in UI choice.
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="b_manual"></param>
        private static void Fingers_AttachDetach_Handling(SmartComponent scParent, bool b_manual = false)
        {
            /* Setup
                case Detach always on automatic gripping
                    vacuum1        - attached vacuum1
                    vacuum2        - attached vacuum2
                    vacuumblowoff1 - attached ""
                    vacuumblowoff2 - attached ""

                case Attach on vacuum sensing
                    vacuum1        - sense via vacuum1
                    vacuum2        - sense via vacuum2

                Start        -> not attached (for stage of check if element is found), started gripping, same condition as if Detach
                Proove/Check -> if Distance min (Jointvalues of Fingers)
                                if geometry conditions (Chirality)
                End          -> attached CAD to MechLink
            */
            bool b_Detach = true;
            bool b_Attach = true;
            ProjectObject po = Get_PrjObjFrom_SC_StateCache_AttachableTo_Fingers(scParent);
            string str_statecacheKey_AS = "AS_F";

            // Referencing statecache parameter
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_AS, out object obj_AS))
            {
                return;
            }
            AttachmentData as_act = obj_AS as AttachmentData;
            if (as_act.po_Attached != null)
            {
                b_Detach = false;
            }

            // Fingercheck for the gripper is done by LRFC for Fingers (to get geometry jumps) (use statecache for execution and standalone)

            if (b_manual)
            {
                b_Attach = (bool)scParent.Properties["Attach_detected_object_to_Fingers_or_Detach"].Value;
            }
            else
            {
                // if CmdGrip1Hard = 15 || CmdGrip2Hard = 16 || CmdGrip1Basic = 7 CmdGrip1Step = 8
                // CmdHome = 2 || CmdRelease = 1 || CmdGrip1Min = 4 || CmdGrip1Max = 3
                if (Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_AGILEGRIPINWARD &&
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_AGILEGRIPOUTWARD &&
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_FORCINGINWARDOUT &&
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_FORCINGOUTWARDIN &&
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_JOGCLOSE &&
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_JOGOPEN &&
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_FREEMOVETOMINPOS &&
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_FREEMOVETOMAXPOS)
                {
                    b_Attach = false;
                }
            }

            // do Attach handling
            if (b_Detach && b_Attach && po != null)
            {
                SG_AttachObjectTo_Fingers(scParent, po);
            }
            else if (!b_Detach)
            {
                // do Detach handling
                if (po == null || (b_manual && !b_Attach))
                {
                    SG_DetachObjectFrom_Fingers(scParent);
                }
            }
        }

        /// <summary>
        /// Switch case for Vacuum/MechLink of Mechanism to attach/detach gripping object.
        /// </summary>
        /// <param name="scParent"></param>
        private static void Vacuum_AttachDetach_Handling(SmartComponent scParent)
        {
            /* 
            Setup
                case Detach
                    vacuum1        - attached Vacuum1
                case Attach
                    vacuum1        - sense via Vacuum1

                Start        -> not attached (for stage of check if element is found), started gripping, same condition as if Detach
                Proove/Check -> if Distance min/max (Jointvalues of Fingers)
                End          -> attached CAD to MechLink
            */
            // Vacuum 1
            bool b_Detach = true;
            bool b_Attach = true;
            bool b_Condition = true;
            ProjectObject po_1 = Get_PrjObjFrom_SC_StateCache_AttachableTo_Vacuum1(scParent);
            string str_statecacheKey_AS = "AS_V_1";

            // Referencing statecache parameter
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_AS, out object obj_AS))
            {
                return;
            }
            AttachmentData as_act = obj_AS as AttachmentData;
            if (as_act.po_Attached != null)
            {
                b_Detach = false;
            }

            // evaluate current vacuum status
            if (Convert.ToInt32(scParent.IOSignals["di_hand_CmdVacuum1"].Value) != 1 ||
            Convert.ToInt32(scParent.IOSignals["di_hand_CmdBlowoff1"].Value) != 0)
            {
                b_Attach = false;
            }

            // block detaching when reinitialize again
            if (Convert.ToInt32(scParent.IOSignals["di_hand_CmdVacuum1"].Value) == 1)
            {
                b_Condition = false;
            }

            // do Attach handling
            if (b_Detach && b_Attach && po_1 != null)
            {
                RobotStudioAPI.RunOnMainThread(() =>
                {
                    SG_AttachObjectTo_Vacuum(scParent, false, po_1);
                });
            }
            else if (!b_Detach && b_Condition)
            {
                // do Detach handling

                RobotStudioAPI.RunOnMainThread(() =>
                {
                    SG_DetachObjectFrom_Vacuum(scParent, false);
                });
            }


            // Vacuum 2
            b_Detach = true;
            b_Attach = true;
            b_Condition = true;

            ProjectObject po_2 = Get_PrjObjFrom_SC_StateCache_AttachableTo_Vacuum2(scParent);
            str_statecacheKey_AS = "AS_V_2";

            // Referencing statecache parameter
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_AS, out object obj_AS_2))
            {
                return;
            }
            as_act = obj_AS_2 as AttachmentData;
            if (as_act.po_Attached != null)
            {
                b_Detach = false;
            }

            // evaluate current vacuum status
            if (Convert.ToInt32(scParent.IOSignals["di_hand_CmdVacuum2"].Value) != 1 ||
            Convert.ToInt32(scParent.IOSignals["di_hand_CmdBlowoff2"].Value) != 0)
            {
                b_Attach = false;
            }

            // block detaching when reinitialize again
            if (Convert.ToInt32(scParent.IOSignals["di_hand_CmdVacuum2"].Value) == 1)
            {
                b_Condition = false;
            }

            // do Attach handling
            if (b_Detach && b_Attach && po_2 != null)
            {
                RobotStudioAPI.RunOnMainThread(() =>
                {
                    SG_AttachObjectTo_Vacuum(scParent, true, po_2);
                });
            }
            else if (!b_Detach && b_Condition)
            {
                // do Detach handling
                RobotStudioAPI.RunOnMainThread(() =>
                {
                    SG_DetachObjectFrom_Vacuum(scParent, true);
                });
            }
        }

        /// <summary>
        /// Interrupt Method, which emulates the simulation moves the SmartComponent by the Statecache.
        /// Restarts itself, emulates when in 'idle'
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e_args"></param>
        /// <param name="scParent"></param>
        private static void OnTimedEvent_SimulationEmulator(Object source, ElapsedEventArgs e_args, SmartComponent scParent)
        {
            if (scParent.ContainingProject == null)
            {
                Timer_delete(scParent);
                Do_StationLogic_Connection(scParent, true);
                return;
            }

            if (!scParent.StateCache.TryGetValue("LOT", out object obj_LOT))
            {
                return;
            }
            long i_time_lastTimeStep = (long)obj_LOT;

            // Get actual time in milliseconds
            long i_time_actTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            // Calculate difference to last storage/startTime
            double d_time_passedDiff = i_time_actTime - i_time_lastTimeStep;

            if (!scParent.StateCache.ContainsKey("DuringSimulation") && scParent.StateCache.ContainsKey("SimEmulRestartEnabled"))
            {
                // For Load purpose - Handle connections in Station
                Handle_StationLogic_Connection(scParent);
                OnTimeStep_ExecutionHandling(scParent, d_time_passedDiff);
            }

            // Set time of creation in milliseconds, unless "LOT" was removed during this tick:
            // the emulator stays paused and the timer is not restarted.
            lock (scParent.StateCache)
            {
                if (!scParent.StateCache.ContainsKey("LOT"))
                {
                    return;
                }
                scParent.StateCache["LOT"] = i_time_actTime;
            }

            // Restart the timer while not saving and not during simulation
            if (Amount_SavingStarted == 0 && !scParent.StateCache.ContainsKey("DuringSimulation") && scParent.StateCache.ContainsKey("SimEmulRestartEnabled"))
            {
                Timer_restart(scParent, (int)Simulator.Resolution);
            }
        }

        /// <summary>
        /// Locked method to set joints and its mechanisms.
        /// </summary>
        /// <param name="mech_arry_mechanisms"></param>
        /// <param name="d_target"></param>
        private static void HM_Mechs_SetAllJointValues(SmartComponent scParent, Mechanism[] mech_arry_mechanisms, double[] d_target)
        {
            // One static lock serializes joint writes from the timer, the simulation and the main
            // thread for all grippers.
            lock (lockMechs_SetAllJointValues)
            {
                if (d_target != null)
                {
                    for (int idx_mech = 0; idx_mech < Constants.AMOUNT_Mechanisms; idx_mech++)
                    {
                        try
                        {
                            mech_arry_mechanisms[idx_mech].SetJointValues(d_target, false);
                        }
                        catch (Exception) { }
                    }
                    // Search for intersection before gripping and reseting closestCollisionPart
                    // Attach object to Fingers with Fingers/Min/MaxPosition
                    SG_SensedAt_Fingers(scParent);
                    Fingers_AttachDetach_Handling(scParent, false);
                }
            }
        }

        /// <summary>
        /// handling of supported mechs
        /// </summary>
        /// <param name="str_ModelName"></param>
        /// <returns></returns>
        private static bool b_ModelName_is_supported(string str_ModelName)
        {
            bool ret = false;
            List<string> list_supported_modelNames = new List<string>();
            list_supported_modelNames.Add("IRB14050");
            list_supported_modelNames.Add("IRB14000");
            foreach (string str_supported_modelName in list_supported_modelNames)
            {
                // A substring match is used, so names carrying a side suffix also count.
                if (str_ModelName.Contains(str_supported_modelName))
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Method to save counter execution, delete station logic after restart alwys
        /// </summary>
        /// <returns></returns>
        private static bool CheckAttachedCounter(SmartComponent scParent)
        {
            if (scParent.StateCache.TryGetValue("cac", out object obj_counter))
            {
                int i_counter = Convert.ToInt32(obj_counter);
                i_counter++;

                // recreate handling after 20 positives counter
                if (i_counter > 20)
                {
                    scParent.StateCache["cac"] = 0;
                    return true;
                }
                else
                {
                    scParent.StateCache["cac"] = i_counter;
                    return false;
                }
            }
            else
            {
                scParent.StateCache.Add("cac", 0);
                return false;
            }
        }

        /// <summary>
        /// (Dis)connects in StationLogic a SmartComponent dependent if its mounted on a supported robot.
        /// </summary>
        /// <param name="scParent"></param>
        private static void Handle_StationLogic_Connection(SmartComponent scParent)
        {
            if (CheckAttachedCounter(scParent))
            {

                Station station = Station.ActiveStation;
                if (station == null)
                {
                    return;
                }

                bool b_Disconnect = true;

                foreach (Attachment att_curr in station.Attachments)
                {
                    GraphicComponent gc_child = att_curr.AttachmentChild as GraphicComponent;
                    // The component counts as mounted only if it is the child of an attachment
                    // whose parent belongs to a supported robot model.
                    if (gc_child != null)
                    {
                        GraphicComponent gc_parent = att_curr.AttachmentParent as GraphicComponent;

                        // Get the mechanism the SmartComponent is attached to by using GetInternalParentOfType<>
                        if (gc_parent != null)
                        {
                            Mechanism mech_source = gc_parent.GetInternalParentOfType<Mechanism>();
                            if (mech_source != null && b_ModelName_is_supported(mech_source.ModelName))
                            {
                                if (gc_child.Name == scParent.Name)
                                {
                                    b_Disconnect = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (scParent.StateCache.TryGetValue("b_store_SG_Detached", out object obj_store_SG_Detached))
                {
                    // Connect and disconnect run only when the attached state changes, not on
                    // every scan.
                    if (b_Disconnect != (bool)obj_store_SG_Detached)
                    {
                        Update_SC_StateCache_SG_Detached_Storage(scParent, b_Disconnect);
                        Do_StationLogic_Connection(scParent, b_Disconnect);
                    }
                }
                else
                {
                    Update_SC_StateCache_SG_Detached_Storage(scParent, b_Disconnect);
                }
            }
        }

        /// <summary>
        /// Update SC StateCache for detached change method.
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="b_SG_Detached"></param>
        private static void Update_SC_StateCache_SG_Detached_Storage(SmartComponent scParent, bool b_SG_Detached)
        {
            if (!scParent.StateCache.TryGetValue("b_store_SG_Detached", out object obj_statecachevalue))
            {
                scParent.StateCache.Add("b_store_SG_Detached", b_SG_Detached);
                return;
            }
            scParent.StateCache["b_store_SG_Detached"] = b_SG_Detached;
        }

        /// <summary>
        /// Connect or disconnect the SmartComponent with its robot controller in StationLogic.
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="b_Disconnect"></param>
        private static void Do_StationLogic_Connection(SmartComponent scParent, bool b_Disconnect = false)
        {
            Station station = Station.ActiveStation;

            if (b_Disconnect)
            {
                // The "Disconnecting" and "Connecting" keys block a second queued request until
                // the main-thread call removes them.
                if (!scParent.StateCache.ContainsKey("Disconnecting"))
                {
                    scParent.StateCache.Add("Disconnecting", null);
                    RobotStudioAPI.RunOnMainThread(() =>
                    {
                        Disconnect(scParent);
                    });
                }

                return;
            }

            foreach (Attachment att_curr in station.Attachments)
            {
                GraphicComponent gc_child = att_curr.AttachmentChild as GraphicComponent;
                if (gc_child != null)
                {
                    GraphicComponent gc_parent = att_curr.AttachmentParent as GraphicComponent;

                    // Get the mechanism the SmartComponent is attached to by using GetInternalParentOfType<>
                    if (gc_parent != null)
                    {
                        Mechanism mech_source = gc_parent.GetInternalParentOfType<Mechanism>();
                        if (mech_source != null && b_ModelName_is_supported(mech_source.ModelName))
                        {
                            if (gc_child.Name == scParent.Name)
                            {


                                string str_Chirality;
                                string strTask = mech_source.Task.Name;
                                RsIrc5Controller ctrl = mech_source.Task.Parent as RsIrc5Controller;
                                if (ctrl != null && ctrl.ControllerConnection != null)
                                {
                                    string src_strCompareString = mech_source.ModelName;
                                    // The side suffix comes from the robot model name. It is
                                    // appended to unit and signal names such as "Hand_R".
                                    if (src_strCompareString.Contains("_R"))
                                    {
                                        str_Chirality = "_R";
                                    }
                                    else if (src_strCompareString.Contains("_L"))
                                    {
                                        str_Chirality = "_L";
                                    }
                                    else
                                    {
                                        str_Chirality = string.Empty;
                                    }


                                    if (scParent.StateCache.ContainsKey("Connecting"))
                                    {
                                        break;
                                    }

                                    scParent.StateCache.Add("Connecting", null);
                                    RobotStudioAPI.RunOnMainThread(() =>
                                    {
                                        Connect(scParent, ctrl, str_Chirality, strTask);
                                    });
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Resets the gripper command signal of the connected controller
        /// </summary>
        /// <param name="scParent"></param>
        private static void Manually_SwitchHandCmd(SmartComponent scParent)
        {
            // Switch signal to set hand to move method
            if (!scParent.StateCache.TryGetValue("ctrl", out object obj_Controller))
            {
                scParent.StateCache.Remove("SwitchHandCmd");
                return;
            }
            if (!scParent.StateCache.TryGetValue("chir", out object obj_Chirality))
            {
                scParent.StateCache.Remove("SwitchHandCmd");
                return;
            }

            string str_Chirality = (string)obj_Chirality;
            if (str_Chirality == null)
            {
                scParent.StateCache.Remove("SwitchHandCmd");
                return;
            }

            RsIrc5Controller controller = obj_Controller as RsIrc5Controller;
            if (controller != null)
            {
                // A new PC SDK connection is opened on each call, using the controller's system
                // id.
                ABB.Robotics.Controllers.Controller ctrl_Connection = ABB.Robotics.Controllers.Controller.Connect(new Guid(controller.SystemId), ABB.Robotics.Controllers.ConnectionType.RobotStudio, false);
                if (ctrl_Connection != null)
                {
                    // Writing controller signals needs mastership; the using block releases it
                    // even when writing fails.
                    using (ABB.Robotics.Controllers.Mastership.Request(ctrl_Connection))
                    {
                        string str_UnitState = ctrl_Connection.IOSystem.GetUnit("Hand" + str_Chirality) != null ? ctrl_Connection.IOSystem.GetUnit("Hand" + str_Chirality).LogicalState.LogicalState.ToString() : "";
                        // A disabled Hand unit only logs a warning; its signals stay unchanged.
                        if (str_UnitState == "Enabled")
                        {
                            ABB.Robotics.Controllers.IOSystemDomain.SignalCollection sig_IOs = ctrl_Connection.IOSystem.GetSignals((ABB.Robotics.Controllers.IOSystemDomain.IOFilterTypes.Signal), "Hand" + str_Chirality);
                            if (sig_IOs != null)
                            {
                                List<ABB.Robotics.Controllers.IOSystemDomain.Signal> it_sig_IOs = sig_IOs.ToList();
                                if (it_sig_IOs != null)
                                {
                                    foreach (ABB.Robotics.Controllers.IOSystemDomain.Signal sig_IO in it_sig_IOs)
                                    {
                                        if (sig_IO.Name == "hand_CmdGripper" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Logger.AddMessage("Warning " + controller.Name + ": IO Unit Hand" + str_Chirality + " was not Enabled.", LogMessageSeverity.Warning);
                        }
                    }
                }
            }
            if (scParent.StateCache.ContainsKey("SwitchHandCmd"))
            {
                scParent.StateCache.Remove("SwitchHandCmd");
            }

        }

        /// <summary>
        /// Switches the vacuum command signals of the connected controller
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="b_ON"></param>
        /// <param name="b_Vacuum2"></param>
        private static void Manually_SwitchVacuum(SmartComponent scParent, bool b_ON, bool b_Vacuum2)
        {
            // setSignal
            if (!scParent.StateCache.TryGetValue("ctrl", out object obj_Controller))
            {
                return;
            }
            if (!scParent.StateCache.TryGetValue("chir", out object obj_Chirality))
            {
                return;
            }

            string str_Chirality = (string)obj_Chirality;
            if (str_Chirality == null)
            {
                return;
            }

            RsIrc5Controller controller = obj_Controller as RsIrc5Controller;
            if (controller != null)
            {
                ABB.Robotics.Controllers.Controller ctrl_Connection = ABB.Robotics.Controllers.Controller.Connect(new Guid(controller.SystemId), ABB.Robotics.Controllers.ConnectionType.RobotStudio, false);
                if (ctrl_Connection != null)
                {
                    using (ABB.Robotics.Controllers.Mastership.Request(ctrl_Connection))
                    {
                        string str_UnitState = ctrl_Connection.IOSystem.GetUnit("Hand" + str_Chirality) != null ? ctrl_Connection.IOSystem.GetUnit("Hand" + str_Chirality).LogicalState.LogicalState.ToString() : "";
                        if (str_UnitState == "Enabled")
                        {
                            ABB.Robotics.Controllers.IOSystemDomain.SignalCollection sig_IOs = ctrl_Connection.IOSystem.GetSignals((ABB.Robotics.Controllers.IOSystemDomain.IOFilterTypes.Signal), "Hand" + str_Chirality);
                            if (sig_IOs != null)
                            {
                                List<ABB.Robotics.Controllers.IOSystemDomain.Signal> it_sig_IOs = sig_IOs.ToList();
                                if (it_sig_IOs != null)
                                {
                                    if (!b_Vacuum2 && !b_ON)
                                    {
                                        foreach (ABB.Robotics.Controllers.IOSystemDomain.Signal sig_IO in it_sig_IOs)
                                        {
                                            if (sig_IO.Name == "hand_CmdVacuum1" + str_Chirality)
                                            {
                                                sig_IO.Value = 0;
                                            }
                                        }
                                    }
                                    else if (!b_Vacuum2 && b_ON)
                                    {
                                        foreach (ABB.Robotics.Controllers.IOSystemDomain.Signal sig_IO in it_sig_IOs)
                                        {
                                            if (sig_IO.Name == "hand_CmdBlowoff1" + str_Chirality)
                                            {
                                                sig_IO.Value = 0;
                                            }
                                            if (sig_IO.Name == "hand_CmdVacuum1" + str_Chirality)
                                            {
                                                sig_IO.Value = 1;
                                            }
                                        }
                                    }
                                    else if (b_Vacuum2 && !b_ON)
                                    {
                                        foreach (ABB.Robotics.Controllers.IOSystemDomain.Signal sig_IO in it_sig_IOs)
                                        {
                                            if (sig_IO.Name == "hand_CmdVacuum2" + str_Chirality)
                                            {
                                                sig_IO.Value = 0;
                                            }
                                        }
                                    }
                                    else if (b_Vacuum2 && b_ON)
                                    {
                                        foreach (ABB.Robotics.Controllers.IOSystemDomain.Signal sig_IO in it_sig_IOs)
                                        {
                                            if (sig_IO.Name == "hand_CmdBlowoff2" + str_Chirality)
                                            {
                                                sig_IO.Value = 0;
                                            }
                                            if (sig_IO.Name == "hand_CmdVacuum2" + str_Chirality)
                                            {
                                                sig_IO.Value = 1;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Logger.AddMessage("Warning " + controller.Name + ": IO Unit Hand" + str_Chirality + " was not Enabled.", LogMessageSeverity.Warning);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Refer to virtual controller variables as GripperModule of all the supported Mechs.
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="controller"></param>
        /// <param name="str_Chirality"></param>
        /// <param name="str_name_t_of_mech_unit"></param>
        private static void Connect(SmartComponent scParent, RsIrc5Controller controller, string str_Chirality, string str_name_t_of_mech_unit)
        {
            // Existing connections are removed first, so repeated connects never duplicate
            // IOConnections.
            Disconnect(scParent);

            Station station = Station.ActiveStation;
            if (station == null)
            {
                return;
            }

            bool b_ret = false;
            if (str_Chirality != null)
            {

                ABB.Robotics.Controllers.Controller ctrl_Connection = ABB.Robotics.Controllers.Controller.Connect(new Guid(controller.SystemId), ABB.Robotics.Controllers.ConnectionType.RobotStudio, false);
                if (ctrl_Connection != null)
                {
                    using (ABB.Robotics.Controllers.Mastership.Request(ctrl_Connection))
                    {
                        string str_UnitState = ctrl_Connection.IOSystem.GetUnit("Hand" + str_Chirality) != null ? ctrl_Connection.IOSystem.GetUnit("Hand" + str_Chirality).LogicalState.LogicalState.ToString() : "";
                        if (str_UnitState == "Enabled")
                        {
                            ABB.Robotics.Controllers.IOSystemDomain.SignalCollection sig_IOs = ctrl_Connection.IOSystem.GetSignals((ABB.Robotics.Controllers.IOSystemDomain.IOFilterTypes.Signal), "Hand" + str_Chirality);
                            if (sig_IOs != null)
                            {
                                List<ABB.Robotics.Controllers.IOSystemDomain.Signal> it_sig_IOs = sig_IOs.ToList();
                                if (it_sig_IOs != null)
                                {
                                    foreach (ABB.Robotics.Controllers.IOSystemDomain.Signal sig_IO in it_sig_IOs)
                                    {
                                        if (sig_IO.Name == "hand_CmdBlowoff1" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_CmdBlowoff2" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_CmdVacuum1" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_CmdVacuum2" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_MaxPosition" + str_Chirality)
                                        {
                                            sig_IO.Value = 250;
                                        }
                                        if (sig_IO.Name == "hand_MinPosition" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_CmdGripper" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_MaxSpeed" + str_Chirality)
                                        {
                                            sig_IO.Value = 200;
                                        }
                                        if (sig_IO.Name == "hand_StatusBlowoff1" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_StatusBlowoff2" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_StatusVacuum1" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_StatusVacuum2" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_ActualPressure1" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_ActualPressure2" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_SysState" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_ActualSpeed" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "hand_ActualPosition" + str_Chirality)
                                        {
                                            sig_IO.Value = 250;
                                        }
                                        if (sig_IO.Name == "hand_StatusCalibrated" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                        if (sig_IO.Name == "di_VirtuallyConnected" + str_Chirality)
                                        {
                                            sig_IO.Value = 0;
                                        }
                                    }
                                }
                            }
                            b_ret = true;
                        }
                        else
                        {
                            Logger.AddMessage("Warning " + controller.Name + ": IO Unit Hand" + str_Chirality + " was not Enabled.", LogMessageSeverity.Warning);
                        }

                        // The module is loaded only when the IO unit was enabled and the task
                        // exists.
                        ABB.Robotics.Controllers.RapidDomain.Task task = ctrl_Connection.Rapid.GetTask(str_name_t_of_mech_unit);
                        if (b_ret && task != null)
                        {
                            // Add Module to SYS RAPID file
                            string str_ModTxt = "VSG_tooldata";
                            string str_PathAndNameToModule = str_DirPathOf_ProjectContent_LOCAL + Constants.STR_SUBPATH_RAPID + str_ModTxt + ".sys";
                            // This skips the upload when the task already has the module.
                            if (task.GetModule(str_ModTxt) == null)
                            {
                                string str_ModulePath = ctrl_Connection.GetEnvironmentVariable("HOME");
                                if (!ctrl_Connection.FileSystem.FileExists(Path.Combine(str_ModulePath, str_ModTxt + ".sys")))
                                {
                                    ctrl_Connection.FileSystem.RemoteDirectory = str_ModulePath;
                                    ctrl_Connection.FileSystem.LocalDirectory = str_DirPathOf_ProjectContent_LOCAL + Constants.STR_SUBPATH_RAPID;
                                    ctrl_Connection.FileSystem.PutFile(str_ModTxt + ".sys", str_ModTxt + ".sys", true);
                                }
                                try
                                {
                                    // Load RAPID Module while running (Will not AutoUnload, because of execution on this procedure and no Routine is Executed.
                                    task.LoadModuleFromFile(Path.Combine(str_ModulePath, str_ModTxt + ".sys"), ABB.Robotics.Controllers.RapidDomain.RapidLoadMode.Replace);
                                }
                                catch (Exception ex)
                                {
                                    Logger.AddMessage("Warning " + controller.Name + ": VSG_tooldata Module could not be Loaded. " + Environment.NewLine + "From:: " + str_PathAndNameToModule + Environment.NewLine + ex.Message, LogMessageSeverity.Warning);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Logger.AddMessage("Warning " + controller.Name + " -> Hand Chirality was null", LogMessageSeverity.Warning);
            }

            if (b_ret)
            {
                try
                {
                    scParent.IOSignals["go_hand_SysState"].Value = Constants.IDX_REF_SIGSUB_STATE_do_READY;
                    scParent.IOSignals["do_hand_StatusCalibrated"].Value = 0;

                    scParent.IOSignals["go_hand_ActualSpeed"].Value = 0;
                    scParent.IOSignals["do_hand_StatusVacuum1"].Value = 0;
                    scParent.IOSignals["do_hand_StatusVacuum2"].Value = 0;
                    scParent.IOSignals["do_hand_StatusBlowoff1"].Value = 0;
                    scParent.IOSignals["do_hand_StatusBlowoff2"].Value = 0;

                    scParent.IOSignals["go_hand_ActualPressure1"].Value = 100;
                    scParent.IOSignals["go_hand_ActualPressure2"].Value = 100;

                    station.Connections.Add(new IOConnection(controller, "hand_CmdGripper" + str_Chirality, scParent, "gi_hand_CmdGripper"));
                    station.Connections.Add(new IOConnection(controller, "hand_MaxPosition" + str_Chirality, scParent, "gi_hand_MaxPosition"));
                    station.Connections.Add(new IOConnection(controller, "hand_MinPosition" + str_Chirality, scParent, "gi_hand_MinPosition"));
                    station.Connections.Add(new IOConnection(controller, "hand_MaxSpeed" + str_Chirality, scParent, "gi_hand_MaxSpeed"));
                    station.Connections.Add(new IOConnection(controller, "hand_CmdVacuum1" + str_Chirality, scParent, "di_hand_CmdVacuum1"));
                    station.Connections.Add(new IOConnection(controller, "hand_CmdVacuum2" + str_Chirality, scParent, "di_hand_CmdVacuum2"));
                    station.Connections.Add(new IOConnection(controller, "hand_CmdBlowoff1" + str_Chirality, scParent, "di_hand_CmdBlowoff1"));
                    station.Connections.Add(new IOConnection(controller, "hand_CmdBlowoff2" + str_Chirality, scParent, "di_hand_CmdBlowoff2"));

                    station.Connections.Add(new IOConnection(scParent, "go_hand_SysState", controller, "hand_SysState" + str_Chirality));
                    station.Connections.Add(new IOConnection(scParent, "do_hand_StatusCalibrated", controller, "hand_StatusCalibrated" + str_Chirality));
                    station.Connections.Add(new IOConnection(scParent, "go_hand_ActualPosition", controller, "hand_ActualPosition" + str_Chirality));
                    station.Connections.Add(new IOConnection(scParent, "go_hand_ActualSpeed", controller, "hand_ActualSpeed" + str_Chirality));

                    station.Connections.Add(new IOConnection(scParent, "do_hand_StatusVacuum1", controller, "hand_StatusVacuum1" + str_Chirality));
                    station.Connections.Add(new IOConnection(scParent, "do_hand_StatusVacuum2", controller, "hand_StatusVacuum2" + str_Chirality));
                    station.Connections.Add(new IOConnection(scParent, "do_hand_StatusBlowoff1", controller, "hand_StatusBlowoff1" + str_Chirality));
                    station.Connections.Add(new IOConnection(scParent, "do_hand_StatusBlowoff2", controller, "hand_StatusBlowoff2" + str_Chirality));

                    station.Connections.Add(new IOConnection(scParent, "go_hand_ActualPressure1", controller, "hand_ActualPressure1" + str_Chirality));
                    station.Connections.Add(new IOConnection(scParent, "go_hand_ActualPressure2", controller, "hand_ActualPressure2" + str_Chirality));

                    // linked
                    station.Connections.Add(new IOConnection(scParent, "do_VirtuallyConnected", controller, "di_VirtuallyConnected" + str_Chirality));
                    scParent.IOSignals["di_VirtuallyConnected"].Value = 1;
                }
                catch (Exception)
                {
                    b_ret = false;
                }
            }

            if (b_ret)
            {
                // "ctrl" and "chir" are stored only on success. The manual switch methods return
                // early without them.
                scParent.StateCache.Add("ctrl", controller);
                scParent.StateCache.Add("chir", str_Chirality);
                Logger.AddMessage(new LogMessage("StationLogic Connected between " + controller.Name + " and " + scParent.Name));
            }
            else
            {
                Logger.AddMessage("Warning: StationLogic didn't connected successfully between: " + controller.Name + " and " + scParent.Name, LogMessageSeverity.Warning);
            }

            scParent.StateCache.Remove("Connecting");
        }

        /// <summary>
        /// Disconnect the SmartComponent from its robot controller in StationLogic.
        /// </summary>
        /// <param name="scParent"></param>
        private static void Disconnect(SmartComponent scParent)
        {
            Station station = Station.ActiveStation;
            if (station == null)
            {
                return;
            }

            // Do not use internal methods use IOConnection not Connection
            var all_connections = station.Connections.Where(c => (c.SourceObject == scParent ^ c.TargetObject == scParent) && c.SourceObject.GetType().Equals(typeof(RsIrc5Controller)) ^ c.TargetObject.GetType().Equals(typeof(RsIrc5Controller)));
            bool b_logged = false;

            foreach (IOConnection remCon in all_connections.ToArray())
            {
                try
                {
                    station.Connections.Remove(remCon);
                    b_logged = true;
                }
                catch
                {
                    Logger.AddMessage(new LogMessage("Warning: StationLogic didn't disconnected IOConnection for: " + remCon.ToString()));
                }
            }

            if (scParent.StateCache.ContainsKey("ctrl"))
            {
                scParent.StateCache.Remove("ctrl");
            }

            if (scParent.StateCache.ContainsKey("chir"))
            {
                scParent.StateCache.Remove("chir");
            }


            scParent.IOSignals["di_VirtuallyConnected"].Value = 0;

            if (b_logged)
            {
                Logger.AddMessage(new LogMessage("StationLogic disconnected for: " + scParent.Name));
            }

            scParent.StateCache.Remove("Disconnecting");

        }

        /// <summary>
        /// Check for all Parents of PO if one is the given ProjectObject.
        /// </summary>
        /// <param name="po_child"></param>
        /// <param name="po_obj"></param>
        /// <returns></returns>
        private static bool AnyParentOfChildIsPrjObj(ProjectObject po_child, ProjectObject po_obj)
        {
            // Walks every ancestor up to the root.
            while (po_child.Parent != null)
            {
                if (po_child.Parent == po_obj)
                {
                    return true;
                }
                po_child = po_child.Parent;
            }
            return false;
        }


        /// <summary>
        /// Use IntelliSense for all Geometries, which are visible, and enabled, as closest intersecting Objects - normal function, but clears intersecting objects here.
        /// </summary>
        /// <param name="partMechanismLink"></param>
        /// <param name="v3_start"></param>
        /// <param name="v3_end"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        private static ProjectObject SG_GetPart_From_RefPartMechLink_SenseAlongLine(PartMechanismLink partMechanismLink, Vector3 v3_start, Vector3 v3_end, double radius)
        {
            // Sensing returns null when the link is not in a station.
            Station station = partMechanismLink.ContainingProject as Station;
            if (station == null)
            {
                return null;
            }
            // convert local to global coordinates
            Matrix4 localToGlobal = partMechanismLink.Transform.GlobalMatrix;
            v3_start = localToGlobal.MultiplyPoint(v3_start);
            v3_end = localToGlobal.MultiplyPoint(v3_end);


            if (CheckLineIntersection(station, v3_start, v3_end, radius, out ProjectObject closestPart, out _))
            {
                return closestPart;
            }
            return null;
        }

        /// <summary>
        /// Sense via Line which attachable Objects are reachable by the Hand, and returns Arry of PrjObjs.
        /// </summary>
        /// <param name="pml_arry_ReferenceForSensors_Vacuum"></param>
        /// <param name="b_Vacuum2"></param>
        /// <returns></returns>
        private static List<ProjectObject>[] SG_Get_arryOfListOfPrjObj_SensedProjectObjects(PartMechanismLink[] pml_arry_ReferenceForSensors_Vacuum, bool b_Vacuum2)
        {
            List<ProjectObject>[] listPo_Sensed = null;
            if (pml_arry_ReferenceForSensors_Vacuum != null)
            {
                listPo_Sensed = new List<ProjectObject>[pml_arry_ReferenceForSensors_Vacuum.Length];
                for (int idx_temp = 0; idx_temp < listPo_Sensed.Length; idx_temp++)
                {
                    listPo_Sensed[idx_temp] = new List<ProjectObject>();
                }

                int i_side_Vacuum = 1;
                if (b_Vacuum2)
                {
                    i_side_Vacuum = -1;
                }

                int i_idx = 0;
                double d_senseRadius = 0.0001;
                // space of the z scale, most jumped in x scale to have the same as the arms and not vacuum in front!
                Vector3 v3_senseStartLocation = new Vector3(0.0045 * i_side_Vacuum, 0, 0);
                Vector3 v3_senseEndLocation = new Vector3(
                    0.063 * i_side_Vacuum, 0.0185, 0.0365
                    );

                // The line runs from end+start to end in link coordinates, with a radius of
                // 0.0001.
                listPo_Sensed[i_idx].Add(SG_GetPart_From_RefPartMechLink_SenseAlongLine(pml_arry_ReferenceForSensors_Vacuum[i_idx], v3_senseEndLocation.Add(v3_senseStartLocation), v3_senseEndLocation, d_senseRadius));
            }
            return listPo_Sensed;
        }

        /// <summary>
        /// Build IntelliSense for Vacuum, return closest Intersecting PrjObj Child.
        /// </summary>
        /// <param name="scParent"></param>
        /// <returns></returns>
        private static void SG_Get_PrjObjArry_From_IntelliSense_MostRealisticPrjObjToAttach_BothVacuums(SmartComponent scParent)
        {
            ProjectObject[] po_prjobjtoattach = new ProjectObject[2];
            string str_v1 = "";
            string str_v2 = "";

            po_prjobjtoattach[0] = SG_Get_PrjObj_From_IntelliSense_MostRealisticPrjObjToAttach_ForVacuum(scParent, false);
            po_prjobjtoattach[1] = SG_Get_PrjObj_From_IntelliSense_MostRealisticPrjObjToAttach_ForVacuum(scParent, true);


            if (po_prjobjtoattach[0] != null)
            {
                str_v1 = po_prjobjtoattach[0].Name;
            }
            if (po_prjobjtoattach[1] != null)
            {
                str_v2 = po_prjobjtoattach[1].Name;

            }
            Update_SC_StateCache_AttachableTo_Vacuum1(scParent, po_prjobjtoattach[0]);
            Update_SC_StateCache_AttachableTo_Vacuum2(scParent, po_prjobjtoattach[1]);

            Update_SC_SensorProperties_Vacuum(scParent, str_v1, str_v2);
        }

        /// <summary>
        /// Set SC Property to Visible String of found Object
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="str_newValue_Vacuum1"></param>
        /// <param name="str_newValue_Vacuum2"></param>
        private static void Update_SC_SensorProperties_Vacuum(SmartComponent scParent, string str_newValue_Vacuum1, string str_newValue_Vacuum2)
        {
            RobotStudioAPI.RunOnMainThread(() =>
            {
                scParent.Properties["Detected_object_near_Vacuum_1"].Value = str_newValue_Vacuum1;
                scParent.Properties["Detected_object_near_Vacuum_2"].Value = str_newValue_Vacuum2;
            });
        }

        /// <summary>
        /// Define if the most likely objects we will grip are visualized at all, if automatic gripping is disabled.
        /// </summary>
        /// <param name="scParent"></param>
        /// <param name="b_Vacuum2"></param>
        /// <returns></returns>
        private static ProjectObject SG_Get_PrjObj_From_IntelliSense_MostRealisticPrjObjToAttach_ForVacuum(SmartComponent scParent, bool b_Vacuum2)
        {

            // reference projectObject
            string str_statecacheKey_pmlUsedFor = "pmlArfSV_1";
            if (b_Vacuum2)
            {
                str_statecacheKey_pmlUsedFor = "pmlArfSV_2";
            }
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_pmlUsedFor, out object obj_pmlArfSV))
            {
                return null;
            }

            List<ProjectObject>[] listPo_Sensed = SG_Get_arryOfListOfPrjObj_SensedProjectObjects(obj_pmlArfSV as PartMechanismLink[], b_Vacuum2);
            if (listPo_Sensed == null)
            {
                return null;
            }
            int i_idx;
            List<ProjectObject> listPo_relevant_PrjObj = new List<ProjectObject>();
            //Create most appeared list of intersecting parts by investigating currently sensed parts.
            //Saving the most appeared parent for attachable children to the Statecache for later use when attaching.
            for (i_idx = 0; i_idx < Constants.AMOUNT_pml_ReferenceForSensors_Vacuum; i_idx++)
            {
                // do not detect same parts then sense
                List<ProjectObject> listPo_temp = listPo_Sensed[i_idx].ToList();
                if (listPo_temp != null)
                {
                    listPo_temp.RemoveAll(item => item == null);
                }

                if (listPo_temp != null)
                {
                    // Hits on the gripper's own geometry are removed, so the hand never senses
                    // itself.
                    listPo_temp.RemoveAll(item => AnyParentOfChildIsPrjObj(item, scParent));
                }

                // get Part which most appeared
                int i_max_appearance = 0;
                ProjectObject po_checking = null;
                ProjectObject po_mostAppearedParent = null;
                if (listPo_temp != null)
                {
                    while (listPo_temp.Count != 0)
                    {
                        po_checking = listPo_temp[0];
                        int appearance = listPo_temp.Where(item => item == po_checking).Count();
                        if (appearance > i_max_appearance)
                        {
                            po_mostAppearedParent = listPo_temp[0];
                            i_max_appearance = appearance;
                        }
                        //if it is not the most hit object add it to the intersecting parts
                        listPo_temp.RemoveAll(item => item == po_checking);
                    }
                }
                listPo_relevant_PrjObj.Add(po_mostAppearedParent);
            }

            // clean up list for finding most relevant part, order here is important.
            List<ProjectObject> listPo_relevant_PrjObj_checkClosest = listPo_relevant_PrjObj.Skip(1).ToList();
            if (listPo_relevant_PrjObj_checkClosest != null)
            {
                // do not detect same parts then sense
                listPo_relevant_PrjObj_checkClosest.RemoveAll(item => item == null);
            }
            int i_max_appearance_check = 0;
            ProjectObject po_checking_check = null;
            ProjectObject po_mostAppearedParent_check = null;
            if (listPo_relevant_PrjObj_checkClosest != null)
            {
                while (listPo_relevant_PrjObj_checkClosest.Count != 0)
                {
                    po_checking_check = listPo_relevant_PrjObj_checkClosest[0];
                    int appearance = listPo_relevant_PrjObj_checkClosest.Where(item => item == po_checking_check).Count();
                    if (appearance > i_max_appearance_check)
                    {
                        po_mostAppearedParent_check = listPo_relevant_PrjObj_checkClosest[0];
                        i_max_appearance_check = appearance;
                    }
                    //if it is not the most hit object add it to the intersecting parts
                    listPo_relevant_PrjObj_checkClosest.RemoveAll(item => item == po_checking_check);
                }
            }

            // overwrite parent with the X sense parent
            if (i_max_appearance_check < 2)
            {
                if (listPo_relevant_PrjObj[0] != null)
                {
                    po_mostAppearedParent_check = listPo_relevant_PrjObj[0];
                }
            }

            return po_mostAppearedParent_check;
        }

        /// <summary>
        /// IntelliSense of SmartComponent method to get all given reachable objects by the tool,
        /// uses standard/non SC License based intelliSense
        /// </summary>
        /// <param name="station"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="radius"></param>
        /// <param name="closestPart"></param>
        /// <param name="intersectionPoint"></param>
        /// <returns></returns>
        public static bool CheckLineIntersection(Station station, Vector3 start, Vector3 end, double radius, out ProjectObject closestPart, out Vector3 intersectionPoint)
        {
            double min = double.MaxValue;
            APIAssert.IsNotNull(station);
            closestPart = null;
            intersectionPoint = Vector3.ZeroVector;
            Ray ray = new Ray(start, end - start);
            double maxDistance = (end - start).Length();
            // use queue instead of recursive for the ordered breadth first search
            Queue<IGfxObject> candidates = new Queue<IGfxObject>();
            candidates.Enqueue(station);
            // The search is breadth first over bounding boxes. Only parts whose box meets the ray,
            // widened by the radius, are tested exactly.
            while (candidates.Count > 0)
            {
                IGfxObject candidate = candidates.Dequeue();
                GfxRenderFlags flags = candidate.Gfx.RenderFlags;
                if ((flags & GfxRenderFlags.Disable) != 0)
                    continue;

                // when hit a non detectable GC of the part get its root
                IGfxObject rootCandidate = null;
                ProjectObject parent = null;
                // A non-detectable part is replaced by its nearest detectable ancestor, so the
                // result can be attached as a whole.
                if ((flags & GfxRenderFlags.NonDetectable) != 0)
                {
                    Part part = candidate as Part;
                    if (part != null)
                        rootCandidate = (IGfxObject)part.Parent;
                    if (rootCandidate != null)
                    {
                        GfxRenderFlags rootFlags = rootCandidate.Gfx.RenderFlags;
                        while (rootCandidate != null && ((rootFlags & GfxRenderFlags.NonDetectable) != 0 || (flags & GfxRenderFlags.Disable) != 0))
                        {
                            rootCandidate = (IGfxObject)((rootCandidate as Part)?.Parent);
                            if (rootCandidate != null)
                                rootFlags = rootCandidate.Gfx.RenderFlags;
                        }
                        parent = rootCandidate as ProjectObject;
                        if (parent != null && (parent.Parent == null || parent.ContainingProject == null))
                            parent = null;
                    }
                    if (parent == null)
                        continue;
                }
                if (candidate is IHasGraphicComponents)
                {
                    IEnumerable<GraphicComponent> components = ((ProjectObject)candidate).GetGraphicComponents(false);
                    if (components != null)
                    {
                        List<GraphicComponent> listComponents = components.ToList();
                        for (int idx_component = 0; idx_component < listComponents.Count; idx_component++)
                        {
                            GraphicComponent item = listComponents[idx_component];
                            if (item != null && item.ContainingProject != null)
                            {
                                BoundingBox boundingBox = item.GetBoundingBox(true);
                                if (boundingBox.IsValid())
                                {
                                    if ((radius > 0 ? boundingBox.Expand(radius) : boundingBox).Intersects(ray))
                                        candidates.Enqueue(item);
                                }
                            }
                        }
                    }
                }
                else if (candidate is Part && candidate.Gfx.Shape != null && ApiServices.Graphics.CollisionDetector.IntersectRay(candidate.Gfx.Shape as IGfxGeoShape, candidate.Gfx.GlobalMatrix, ray, radius, out Vector3 hitpoint, out _, out _))
                {
                    double dist = (start - hitpoint).Length();
                    // Hits beyond the segment length are ignored, so the test covers the segment
                    // and not the infinite ray.
                    if (dist < min && dist < maxDistance)
                    {
                        min = dist;
                        closestPart = candidate as Part;

                        // return the parent root instead of the GCs too
                        if (parent != null)
                            closestPart = parent;

                        intersectionPoint = hitpoint;
                    }
                }
            }
            // True only if some hit was kept.
            return min < double.MaxValue;
        }

        /// <summary>
        /// Trigger Hand Attach mode for the Gripper, returns false if any step failed.
        /// </summary>
        /// <param name="po_ToAttach"></param>
        /// <returns></returns>
        private static bool SG_AttachObjectTo_Vacuum(SmartComponent scParent, bool b_Vacuum2, ProjectObject po_ToAttach)
        {
            /* this method is used for attaching a child to a mechanism, in contrast to AssetMgmt,
             *  -> it defines its own storage policy in the smart component */
            // Do not forget to update StateCache

            // Reference ProjectObjekt
            string str_statecacheKey_pmlUsedFor = "pmlArfSV_1";
            if (b_Vacuum2)
            {
                str_statecacheKey_pmlUsedFor = "pmlArfSV_2";
            }
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_pmlUsedFor, out object obj_pmlArfSV))
            {
                return false;
            }
            PartMechanismLink[] pml_Used4Sensing = obj_pmlArfSV as PartMechanismLink[];

            // Referencing AttachmentStorage
            string str_statecacheKey_AS = "AS_V_1";
            if (b_Vacuum2)
            {
                str_statecacheKey_AS = "AS_V_2";
            }
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_AS, out object obj_AS))
            {
                return false;
            }
            AttachmentData as_curr = obj_AS as AttachmentData;

            // Detach previously attached object
            if (as_curr != null && as_curr.po_Attached != null)
            {
                SG_DetachObjectFrom_Vacuum(scParent, b_Vacuum2);
            }

            // Updating GripStateCache Physical link/gripper
            bool b_ret = (pml_Used4Sensing[0] as IAttachableParent).Attach(po_ToAttach as IAttachableChild, false, new Matrix4());
            if (b_ret)
            {
                as_curr.po_Attached = po_ToAttach;
                as_curr.m4_Origin = (po_ToAttach as GraphicComponent).Transform.GlobalMatrix;

                // Set output signal to "sended_activation/gripped"
                if (!b_Vacuum2)
                {
                    scParent.IOSignals["go_hand_ActualPressure1"].Value = 0;
                    scParent.Properties["Attach_detected_object_to_Vacuum_1_or_Detach"].Value = true;
                }
                else
                {
                    scParent.IOSignals["go_hand_ActualPressure2"].Value = 0;
                    scParent.Properties["Attach_detected_object_to_Vacuum_2_or_Detach"].Value = true;
                }
            }

            // update state cache
            scParent.StateCache[str_statecacheKey_AS] = as_curr;
            return b_ret;
        }

        /// <summary>
        /// Trigger Hand Detach mode for the Gripper - returns false if any step failed.
        /// </summary>
        /// <returns></returns>
        private static bool SG_DetachObjectFrom_Vacuum(SmartComponent scParent, bool b_Vacuum2)
        {
            // Workaround for I_014_002
            if (scParent == null || Station.ActiveStation == null)
            {
                return false;
            }

            bool b_ret = false;
            // Reference ProjectObjekt
            string str_statecacheKey_pmlUsedFor = "pmlArfSV_1";
            if (b_Vacuum2)
            {
                str_statecacheKey_pmlUsedFor = "pmlArfSV_2";
            }
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_pmlUsedFor, out object obj_pmlArfSV))
            {
                return b_ret;
            }

            // Referencing AttachmentStorage
            string str_statecacheKey_AS = "AS_V_1";
            if (b_Vacuum2)
            {
                str_statecacheKey_AS = "AS_V_2";
            }
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_AS, out object obj_AS))
            {
                return b_ret;
            }
            AttachmentData as_curr = obj_AS as AttachmentData;

            // Check for feasibility
            if (as_curr != null && as_curr.po_Attached != null)
            {
                IAttachableChild po_child = as_curr.po_Attached as IAttachableChild;
                // Mechanism links are never detached here.
                if (po_child == null || po_child is IMechanismLink)
                {
                    return false;
                }


                // The global pose is saved and written back after Detach, so the released object
                // stays where it is.
                using (new RobotStudio.Services.Modeling.BuiltIn.TransientChange(po_child as GraphicComponent))
                {
                    Matrix4 m4_globalMatOld = ((IHasTransform)po_child).Transform.GlobalMatrix;

                    b_ret = (Station.ActiveStation.Attachments.FirstOrDefault(a => a.AttachmentChild == po_child)?.AttachmentParent as IAttachableParent)?.Detach(po_child) ?? false;
                    ((IHasTransform)po_child).Transform.GlobalMatrix = m4_globalMatOld;
                }
                as_curr.po_Attached = null;

                // Set output signal to ""
                if (!b_Vacuum2)
                {
                    scParent.IOSignals["go_hand_ActualPressure1"].Value = 100;
                    scParent.Properties["Attach_detected_object_to_Vacuum_1_or_Detach"].Value = false;
                }
                else
                {
                    scParent.IOSignals["go_hand_ActualPressure2"].Value = 100;
                    scParent.Properties["Attach_detected_object_to_Vacuum_2_or_Detach"].Value = false;
                }
            }

            // Updating Statecacheline
            scParent.StateCache[str_statecacheKey_AS] = as_curr;
            return b_ret;
        }

        /// <summary>
        /// Trigger Hand Attach mode for the Gripper, returns false if any step failed.
        /// </summary>
        /// <param name="po_ToAttach"></param>
        /// <returns></returns>
        private static bool SG_AttachObjectTo_Fingers(SmartComponent scParent, ProjectObject po_ToAttach)
        {
            /* this method is used for attaching a child to a mechanism, in contrast to AssetMgmt,
             *  -> it defines its own storage policy in the smart component */
            // Do not forget to update StateCache


            // Reference ProjectObjekt
            string str_statecacheKey_pmlUsedFor = "pmlArfSV_1";
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_pmlUsedFor, out object obj_pmlArfSV))
            {
                return false;
            }
            PartMechanismLink[] pml_Used4Sensing = obj_pmlArfSV as PartMechanismLink[];

            // Referencing AttachmentStorage
            string str_statecacheKey_AS = "AS_F";
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_AS, out object obj_AS))
            {
                return false;
            }
            AttachmentData as_curr = obj_AS as AttachmentData;

            // Detach previously attached object
            if (as_curr != null && as_curr.po_Attached != null)
            {
                SG_DetachObjectFrom_Fingers(scParent);
            }

            // Used as Attach to free Fingers if nothing is at grip position.
            if (po_ToAttach == null)
            {
                return false;
            }

            // Updating GripStateCache Physical link/gripper
            bool b_ret = (pml_Used4Sensing[0] as IAttachableParent).Attach(po_ToAttach as IAttachableChild, false, new Matrix4());
            if (b_ret)
            {
                as_curr.po_Attached = po_ToAttach;
                as_curr.m4_Origin = (po_ToAttach as GraphicComponent).Transform.GlobalMatrix;

                // Set output signal to "sended_activation/gripped"
                scParent.Properties["Attach_detected_object_to_Fingers_or_Detach"].Value = true;
                // gi_hand_CmdGripper = CmdGrip1Min or CmdGrip1Max = 4,3 dont use null on those gripper models
                if (Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_FREEMOVETOMINPOS &&
                    Convert.ToInt32(scParent.IOSignals["gi_hand_CmdGripper"].Value) != Constants.IDX_REF_SIGSUB_CMD_di_FREEMOVETOMAXPOS)
                {
                    SG_SetNewMechTarget(scParent, null);
                }
            }

            // update state cache
            scParent.StateCache[str_statecacheKey_AS] = as_curr;
            return b_ret;
        }

        /// <summary>
        /// Trigger Hand Detach mode for the Gripper - returns false if any step failed.
        /// </summary>
        /// <returns></returns>
        private static bool SG_DetachObjectFrom_Fingers(SmartComponent scParent)
        {
            // Workaround for I_014_002
            if (scParent == null || Station.ActiveStation == null)
            {
                return false;
            }

            bool b_ret = false;
            string str_statecacheKey_pmlUsedFor = "pmlArfSV_1";
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_pmlUsedFor, out object obj_pmlArfSV))
            {
                return b_ret;
            }

            // Referencing AttachmentStorage
            string str_statecacheKey_AS = "AS_F";
            if (!scParent.StateCache.TryGetValue(str_statecacheKey_AS, out object obj_AS))
            {
                return b_ret;
            }
            AttachmentData as_curr = obj_AS as AttachmentData;

            // Check for feasibility
            if (as_curr != null && as_curr.po_Attached != null)
            {
                IAttachableChild po_child = as_curr.po_Attached as IAttachableChild;
                if (po_child == null || po_child is IMechanismLink)
                {
                    return false;
                }


                using (new RobotStudio.Services.Modeling.BuiltIn.TransientChange(po_child as GraphicComponent))
                {
                    Matrix4 m4_globalMatOld = ((IHasTransform)po_child).Transform.GlobalMatrix;

                    b_ret = (Station.ActiveStation.Attachments.FirstOrDefault(a => a.AttachmentChild == po_child)?.AttachmentParent as IAttachableParent)?.Detach(po_child) ?? false;
                    ((IHasTransform)po_child).Transform.GlobalMatrix = m4_globalMatOld;
                }
                as_curr.po_Attached = null;

                // Set output signal to ""
                scParent.Properties["Attach_detected_object_to_Fingers_or_Detach"].Value = false;
            }

            // Updating Statecacheline
            scParent.StateCache[str_statecacheKey_AS] = as_curr;
            return b_ret;
        }

        #endregion HELPER
    }
}
