/*
 * Holds the fixed names and numbers that the smart gripper component uses: the add-in assembly
 * identity, subfolder paths, five mechanism variants with their joint and finger names, property
 * and I/O signal names, the integer codes carried on the command and state group signals, and
 * short keys for stored values. STR_ARR_MechNames and the rows of STR_ARR_JointNames both follow
 * the IDX_Mech order. Most members are const and are copied into callers at compile time. The
 * static readonly arrays and lists are built in declaration order when the class is first used.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.Controllers.RapidDomain;
using RobotStudio.Services.Modeling;



namespace SC_SmartGripper
{
    /// <summary>
    /// Names shared across the component: models, parts, properties, signals, command and state values,
    /// subfolders and storage keys. A renamed string must still match whatever uses it, since
    /// lookups go by name.
    /// </summary>
    static class Constants
    {
        /// <summary>
        /// Full display name of the add-in assembly, including its version, culture and public key
        /// token fields rather than only the simple name.
        /// </summary>
        public const string STR_AddIn_Assembly_FullName = "Virtual_SmartGripper_AddIn, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        public const string STR_SC_NAME = "SC_SmartGripper";
        /// <summary>
        /// Each subpath ends with the platform separator so a file name can be appended directly.
        /// </summary>
        public readonly static string STR_SUBPATH_AddIn = "RobotStudio" + Path.DirectorySeparatorChar + "Add-In" + Path.DirectorySeparatorChar,
            STR_SUBPATH_RAPID = @"RAPID" + Path.DirectorySeparatorChar,
            STR_SUBPATH_Mechanism = @"Mechanism" + Path.DirectorySeparatorChar;
        /// <summary>
        /// Built the same way as the subpaths above, so it also ends with the platform separator.
        /// </summary>
        public readonly static string STR_SUBPATH_CAD = @"CAD" + Path.DirectorySeparatorChar;

        /// <summary>
        /// Set by hand to five, the length of STR_ARR_MechNames and the row count of
        /// STR_ARR_JointNames; it is not derived from them, so it has to be changed together with
        /// them.
        /// </summary>
        public const int AMOUNT_Mechanisms = 5;
        /// <summary>
        /// Positions into STR_ARR_MechNames and STR_ARR_JointNames. For example,
        /// IDX_Mech_SG_Servo_One_Vacuum = 2 selects "Smart_Gripper_Servo_One_Vacuum".
        /// </summary>
        public const int IDX_Mech_SG_Servo = 0, IDX_Mech_SG_Servo_Camera = 1, IDX_Mech_SG_Servo_One_Vacuum = 2, 
            IDX_Mech_SG_Servo_One_Vacuum_Camera = 3, IDX_Mech_SG_Servo_Two_Vacuum = 4;

        public const int AMOUNT_Joints_SG = 1;
        /// <summary>
        /// Holds a single entry, so only index 0 exists, unlike the five-entry mechanism arrays.
        /// </summary>
        public readonly static int[] AMOUNT_ARR_Joints = new int[] { AMOUNT_Joints_SG };
        /// <summary>
        /// Listed in IDX_Mech order; each name must match the mechanism it is looked up against.
        /// </summary>
        public readonly static string[] STR_ARR_MechNames = new string[] { "Smart_Gripper_Servo", "Smart_Gripper_Servo_Camera",
            "Smart_Gripper_Servo_One_Vacuum", "Smart_Gripper_Servo_One_Vacuum_Camera", "Smart_Gripper_Servo_Two_Vacuum" };
        //设置机械装置要使用的关节名称，STR_ARR_JointNames[i]为各机械装置要使用的关节名称


        public readonly static string[,] STR_ARR_JointNames = new string[,] { { "J1" }, { "J1" },
            { "J1" }, {"J1"}, { "J1" }}; 

        /// <summary>
        /// Names of the component's properties. A property is found only by its exact string.
        /// </summary>
        public const string  STR_REF_PROP_FingerPos = "FingerPosition",
            STR_REF_PROP_FingerPos_Slider = "FingerPosition_Slider",
            STR_REF_PROP_Attach_detected_object_to_Fingers_or_Detach = "Attach_detected_object_to_Fingers_or_Detach",
            STR_REF_PROP_Attach_detected_object_to_Vacuum_1_or_Detach = "Attach_detected_object_to_Vacuum_1_or_Detach",
            STR_REF_PROP_Attach_detected_object_to_Vacuum_2_or_Detach = "Attach_detected_object_to_Vacuum_2_or_Detach",
            STR_REF_PROP_Calibrated_Zero = "Calibrated_Zero",
            STR_REF_PROP_SmartGripper_Model = "SmartGripper_Model";
        /// <summary>
        /// Component-level signals; the gi_ prefix marks group integers and di_ marks single
        /// digital inputs.
        /// </summary>
        public const string  STR_REF_SIGNAL_di_Hide_SC = "di_Hide_SC", 
            STR_REF_SIGNAL_gi_SmartGripper_Model = "gi_SmartGripper_Model",
            STR_REF_SIGNAL_gi_Version_Fingers = "gi_Version_Fingers",
            STR_REF_SIGNAL_di_EmulateJustDuringSim = "di_EmulateJustDuringSim",
            STR_REF_SIGNAL_di_VirtuallyConnected = "di_VirtuallyConnected",
            STR_REF_SIGNAL_doVirtuallyConnected = "doVirtuallyConnected";
        /// <summary>
        /// Signal pair for enabling and requesting a re-initialization of the gripper.
        /// </summary>
        public const string  STR_REF_SIGNAL_ReInitialization_Enabled = "ReInitialization_Enabled",
            STR_REF_SIGNAL_ReInitialize_SmartGripper = "ReInitialize_SmartGripper";
        /// <summary>
        /// Inputs to the gripper. gi_hand_CmdGripper carries one of the IDX_REF_SIGSUB_CMD values
        /// below, and the vacuum and blow-off commands are separate bits for channels 1 and 2.
        /// </summary>
        public const string  STR_REF_SIGNAL_gi_hand_CmdGripper = "gi_hand_CmdGripper", // gi_hand
            STR_REF_SIGNAL_gi_hand_MaxPosition = "gi_hand_MaxPosition",
            STR_REF_SIGNAL_gi_hand_MinPosition = "gi_hand_MinPosition",
            STR_REF_SIGNAL_gi_hand_MaxSpeed = "gi_hand_MaxSpeed",
            STR_REF_SIGNAL_di_hand_CmdVacuum1 = "di_hand_CmdVacuum1",
            STR_REF_SIGNAL_di_hand_CmdVacuum2 = "di_hand_CmdVacuum2",
            STR_REF_SIGNAL_di_hand_CmdBlowoff1 = "di_hand_CmdBlowoff1",
            STR_REF_SIGNAL_di_hand_CmdBlowoff2 = "di_hand_CmdBlowoff2";
            
        /// <summary>
        /// Outputs reported by the gripper. go_hand_SysState carries one of the
        /// IDX_REF_SIGSUB_STATE values below.
        /// </summary>
        public const string  STR_REF_SIGNAL_go_hand_SysState = "go_hand_SysState", // go_hand
            STR_REF_SIGNAL_do_hand_StatusCalibrated = "do_hand_StatusCalibrated", 
            STR_REF_SIGNAL_go_hand_ActualPosition = "go_hand_ActualPosition",
            STR_REF_SIGNAL_go_hand_ActualSpeed = "go_hand_ActualSpeed",
            STR_REF_SIGNAL_do_hand_StatusVacuum1 = "do_hand_StatusVacuum1",
            STR_REF_SIGNAL_do_hand_StatusVacuum2 = "do_hand_StatusVacuum2",
            STR_REF_SIGNAL_do_hand_StatusBlowoff1 = "do_hand_StatusBlowoff1",
            STR_REF_SIGNAL_do_hand_StatusBlowoff2 = "do_hand_StatusBlowoff2",
            STR_REF_SIGNAL_go_hand_ActualPressure1 = "go_hand_ActualPressure1",
            STR_REF_SIGNAL_go_hand_ActualPressure2 = "go_hand_ActualPressure2";

        /// <summary>
        /// Command values of the group signal gi_hand_CmdGripper. The numbering has gaps and is not
        /// sorted (20 comes before 15 and 16), so each constant has to be read by its own value.
        /// Two commands sharing a number would become indistinguishable.
        /// </summary>
        public const int IDX_REF_SIGSUB_CMD_di_JOGOPEN = 1,
            IDX_REF_SIGSUB_CMD_di_JOGCLOSE = 2,
            IDX_REF_SIGSUB_CMD_di_FREEMOVETOMAXPOS = 3,
            IDX_REF_SIGSUB_CMD_di_FREEMOVETOMINPOS = 4,
            IDX_REF_SIGSUB_CMD_di_GRIPOUTWARDIN = 5,
            IDX_REF_SIGSUB_CMD_di_GRIPINWARDOUT = 6,
            IDX_REF_SIGSUB_CMD_di_FORCINGOUTWARDIN = 7,
            IDX_REF_SIGSUB_CMD_di_FORCINGINWARDOUT = 8,
            IDX_REF_SIGSUB_CMD_di_GOTOREADY = 10,
            IDX_REF_SIGSUB_CMD_di_GOTOCALIBRATION = 11,
            IDX_REF_SIGSUB_CMD_di_GCALIBRATION = 20,
            IDX_REF_SIGSUB_CMD_di_AGILEGRIPINWARD = 15,
            IDX_REF_SIGSUB_CMD_di_AGILEGRIPOUTWARD = 16;

        /// <summary>
        /// State values of the group signal go_hand_SysState.
        /// </summary>
        public const int IDX_REF_SIGSUB_STATE_do_READY = 0,
            IDX_REF_SIGSUB_STATE_do_ERROR = 1,
            IDX_REF_SIGSUB_STATE_do_GRIPMOVEOUTWARDIN = 4,
            IDX_REF_SIGSUB_STATE_do_GRIPMOVEINWARDOUT = 5,
            IDX_REF_SIGSUB_STATE_do_ACTIONCOMPLETED = 6,
            IDX_REF_SIGSUB_STATE_do_KEEPOBJECT = 9,
            IDX_REF_SIGSUB_STATE_do_CHIRALITYCHANGING = 15;


        /// <summary>
        /// Each inner list pairs a mechanism name with a finger link name, and both use index 0
        /// ("Smart_Gripper_Servo"). It reads STR_ARR_MechNames during static initialization, so
        /// that array has to stay declared above this field or it is still null here.
        /// </summary>
        public readonly static List<List<string>> STR_ARR_MechLinks_FingersNames = new List<List<string>>
        {
            new List<string> { STR_ARR_MechNames[0] ,"UpFinger"}, new List<string> { STR_ARR_MechNames[0], "DownFinger" }
        };

        /// <summary>
        /// Keys for the component, its parent and its timer.
        /// </summary>
        public const string  STR_REF_Component = "component", 
            STR_REF_scParent = "scParent",
            STR_REF_Timer = "Timer";
        /// <summary>
        /// Short keys for stored values, each of which has to stay distinct. The CAD version keys
        /// differ by one letter ("Versions_" against "Version_").
        /// </summary>
        public const string  STR_REF_Controller = "ctrl",
            STR_REF_Chirality = "chir",
            STR_REF_MechArry = "meA",
            STR_REF_MechTarget = "meT",
            STR_REF_MoveTimeTotal = "mtt",
            STR_REF_MoveTimeRemain = "mtr",
            STR_REF_LastOrderingTime = "LOT",
            STR_REF_SimEmuRestartEnabled = "SimEmulRestartEnabled",
            STR_REF_CADsVersions_Initio = "Versions_",
            STR_REF_CADsVersion_Initio = "Version_",
            STR_REF_CheckAttchedCounter = "cac";


        /// <summary>
        /// CAD part groups. Each part here has a matching inner list, at the same position, in
        /// STR_ARR_CADs.
        /// </summary>
        public readonly static string[] STR_ARR_CADsPartNames = new string[] { "Fingers" };
        public readonly static string[] STR_ARR_CADs_FingersNames = new string[] { "UpFinger", "DownFinger" };
        /// <summary>
        /// ToList makes a new list from the finger array, so STR_ARR_CADs[0] is ["UpFinger",
        /// "DownFinger"] for the part "Fingers". It depends on the array above already being
        /// initialized.
        /// </summary>
        public readonly static List<List<string>> STR_ARR_CADs = new List<List<string>> {STR_ARR_CADs_FingersNames.ToList() };

        /// <summary>
        /// Keys for the inner and outer sensor reference lists of the fingers and for their
        /// attachment data; _I and _O tell the two lists apart.
        /// </summary>
        public const string STR_REF_gc_list_ReferenceForSensors_Fingers_In = "gcLrfsF_I",
            STR_REF_gc_list_ReferenceForSensors_Fingers_Out= "gcLrfsF_O",
            STR_REF_AttachableTo_Fingers = "AaT_F",
            STR_REF_AttachmentStorage_Fingers = "AS_F";
        /// <summary>
        /// Count of sensor references per vacuum channel, set to one.
        /// </summary>
        public const int AMOUNT_pml_ReferenceForSensors_Vacuum = 1;
        /// <summary>
        /// Vacuum keys are numbered 1 and 2, matching the two vacuum channels of the signals above.
        /// </summary>
        public const string STR_REF_pml_arry_ReferenceForSensors_Vacuum1 = "pmlArfSV_1",
            STR_REF_pml_arry_ReferenceForSensors_Vacuum2 = "pmlArfSV_2",
            STR_REF_AttachableTo_Vacuum1 = "AaT_V_1",// AaT_V=Attachable_to_Vacuum
            STR_REF_AttachableTo_Vacuum2 = "AaT_V_2",
            STR_REF_AttachmentStorage_Vacuum1 = "AS_V_1", // AS_V = AttachmentStorage_Vacuum.
            STR_REF_AttachmentStorage_Vacuum2 = "AS_V_2";
    }
}
