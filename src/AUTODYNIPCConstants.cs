/*
 * String tags and message bodies for inter-process messages exchanged with the AUTODYN process,
 * kept as public constants so senders and receivers compare against the same literal text. The
 * Tag_ constants and the Message_ constants form two separate groups, and nothing here ties a tag
 * to the messages it may carry. Because they are const, each value is compiled into every assembly
 * that references it, so changing one means rebuilding those assemblies too.
 */
using System;

namespace Melmedex.AUTODYN.DataModel
{
    public class AUTODYNIPCConstants
    {
        public const String Tag_Ad = "AD:";
        public const String Tag_CurrentWorkingDirectory = "CWD";
        public const String Tag_Project = "PROJ";
        public const String Tag_Save = "SAVE";
        public const String Tag_ADF = "ADF";
        public const String Tag_RegisterFile = "ADRF";
        public const String Tag_AutodynStarted = "ADS";
        /// <summary>
        /// Its value is "PRJ", which differs from Tag_Project's "PROJ" despite the similar name.
        /// </summary>
        public const String Tag_StartDirectoryMonitor = "PRJ";
        public const String Tag_StatusUpdate = "STAT";
        public const String Tag_ViewChange = "VIEW";
        public const String Tag_ProgressUpdate = "PROG";
        public const String Tag_RegisterZeroFile = "NEWF";
        /// <summary>
        /// Has the same value as Tag_Project, so code that compares on the received string cannot
        /// tell these two tags apart.
        /// </summary>
        public const String Tag_ProjectInfo = "PROJ";
        public const String Tag_NULL = "NULL";
        public const String Tag_RemapFile = "RMF";
        public const String Tag_RemapX = "RMX";
        public const String Tag_RemapY = "RMY";
        public const String Tag_RemapZ = "RMZ";
        public const String Tag_Name = "NAME";
        public const String Tag_ProjName = "PNM";
        public const String Tag_NewCAERep = "NREP";
        public const String Tag_NoMesh = "ADNM";
        public const String Tag_ACLE = "ACLE";
        public const String Tag_RequestACLE = "LIC";
        public const String Tag_RequestACLERelease = "RACL";
        public const String Tag_Load = "LOAD";
        public const String Tag_Old = "OLD";
        public const String Tag_CAERepFailed = "CANO";
        public const String Tag_ModState = "MOD";
        public const String Tag_WasBatchRunner = "WBR";
        public const String Tag_OpenFile = "OPF";
        public const String Tag_AVSWait = "AVS1";
        public const String Tag_NonZeroCycle = "NONZ";
        public const String Tag_UpdateAVSGUI = "UAVS";
        public const String Tag_UpdatingFromWB = "UWB";
        public const String Tag_FinishedUpdatingFromWB = "FUWB";
        /// <summary>
        /// Same text as Tag_Save, so a comparison on the raw string matches either constant.
        /// </summary>
        public const String Message_Save = "SAVE";
        public const String Message_Empty = "EMPTY";
        public const String Message_QueryMatFile = "Query Materials Conditions File";
        public const String Message_WindowToFront = "WindowToFront";
        public const String Message_ZeroPoint = "0.0";
        /// <summary>
        /// Ends with an embedded NUL character, so it only equals received text that keeps that
        /// final character.
        /// </summary>
        public const String Message_NewFile0 = "NewFile\0";
        public const String Message_RunFromZero = "RUNFROMZERO";
        public const String Message_Exit = "Exit";
        public const String Message_Started = "Started";
        public const String Message_RunComplete = "RUNCOMPLETE";
        public const String Message_ReturnToFront = "RETURN";
        public const String Message_UserRunStarted = "RUNNING";
        public const String Message_Stop = "STOP";
        public const String Message_Project = "PROJECT";
        public const String Message_Refresh = "REFRESH";
        public const String Message_Resume = "RESUME";
        public const String Message_NewNext = "NewNext";
        public const String Message_Upgraded = "UPGRADED";
        public const String Message_SaveComplete = "SAVECOMPLETE";
        public const String Message_Complete = "COMPLETE";
        public const String Message_LicenseRunFailed = "LRF";
        public const String Message_NewModel = "NewModel";
    }
}
