/*
 * Holds the persisted setup of an AUTODYN system: the .ad model path and its directory, references
 * to the registered model, representation and material files, and a set of run and transfer flags.
 * Saving first re-resolves the model location through UpdateFileLocation, rebuilds FileName from
 * the registered file's location, and writes each reference as a persistent id string or the
 * literal "null". Loading reverses this: it drops model and representation references whose files
 * are gone, resets the running and open fields, and ends by calling UpdateFileLocation again. That
 * final call rebuilds the restored path against the current project directories when the saved
 * file is missing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.DataSpecs;
using Melmedex.Core.FileManagement;
using Melmedex.Core.SystemDatabase;
using Melmedex.ProjectSchematic.Queries;
using STATE = Melmedex.ProjectSchematic.State;
using Melmedex.Core.FileManagement.Queries;
using Melmedex.Addins.Infrastructure.StaticHelpers;
using Melmedex.Core.FileManagement.Commands;
using Melmedex.Core.DataModel.LightModel;
using Melmedex.Core.SystemDatabase.DatabaseOperationResults;

using Melmedex.Utilities.Collections;
using Melmedex.Utilities.Logging;
using System.IO;
using Melmedex.Utilities;


namespace Melmedex.AUTODYN.DataModel
{
    [DataEntity("AutodynSetup", DeprecatedAlias = "Autodyn_Solution", Exposure = default(ExposureLevel))]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "We are using #region to make this more readable, we should be fine for now. The project is large and we don't want to break functionality.")]
    public class AUTODYNSolutionDataObject : DataObject
    {
        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Group = "Autodyn properties", Exposure = default(ExposureLevel), Label = "File Name")]
        public String FileName;
        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Group = "Autodyn properties", Exposure = default(ExposureLevel), Label = "Directory")]
        public String Directory;
        /// <summary>
        /// Registered reference for the .ad model; saved as a persistent id and set back to null on
        /// load when its Location no longer exists on disk.
        /// </summary>
        [Spec(Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly)]
        public DataReference FileReference;
        /// <summary>
        /// Saved and restored the same way as FileReference, including being set to null on load
        /// when its file is missing.
        /// </summary>
        [Spec(Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly)]
        public DataReference CAERepReference;
        [Spec(Exposure = ExposureLevel.ReadOnly, Default=null, Usage = SpecUsage.Output)]
        public string JobId;
        /// <summary>
        /// Restored from its persistent id without any check that the file exists, unlike
        /// FileReference and CAERepReference.
        /// </summary>
        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly)]
        public DataReference MaterialConditionsReference;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public int iState;

        /// <summary>
        /// Offered as Single or Double, with Double as the default; it is not among the keys this
        /// class writes or reads in its persistence overrides.
        /// </summary>
        [Spec(Group = "Solver Options", Label = "Precision", IsMultiSelect = false, Options = new[] { "Single", "Double" }, OptionLabels = new[] { "Single Precision", "Double Precision" }, Default = "Double", Context = "not strUserExecutable", Exposure = ExposureLevel.Everywhere, Access = SpecAccess.ProduceOnce)]
        public String[] Precision;

        [Spec(Group = "Solver Options", Label = "User Executable", Access = SpecAccess.ReadQuery, Exposure = default(ExposureLevel))]
        public String strUserExecutable;
        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly)]
        public bool bHasExposedMaterialConditions;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bIsRunning;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public double dProgress;
        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly)]
        public String SystemName;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public int iOpen;
        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly)]
        public DataContainerReference simulationMeshContainer;
        /// <summary>
        /// A new GUID for each constructed object; a load overwrites it with the saved UniqueID, so
        /// the identifier stays the same across a save and load.
        /// </summary>
        [Spec(Access = SpecAccess.ReadQuery, Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly)]
        public String UniqueIdentifier;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bLinked;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bStartup;
        /// <summary>
        /// True for a new object; saving clears it before it is written, so the persisted IsDirty
        /// value is always false.
        /// </summary>
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bIsDirty;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bJustOpened;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bFirstXFer;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bForceUpdate;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bFileChanged;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bWasBatchRunner;
        [Spec(Access = SpecAccess.Full, Exposure = ExposureLevel.ReadOnly, Usage = SpecUsage.Output)]
        public bool bDuplicating;

        /// <summary>
        /// Only its State enum is saved, as an int under ComponentState; the description text is
        /// not written.
        /// </summary>
        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly, IsPersistent = true, IsParameterizable = false)]
        public ProjectSchematic.Queries.ComponentState _solutionState;


        public AUTODYNSolutionDataObject(String name, DataObjectContainer container)
            : base(name, container, true)
        {

            iState = -1;
            // An empty FileName does not end with ".ad", so UpdateFileLocation does nothing for a
            // new object until a model path is set.
            FileName = "";
            bHasExposedMaterialConditions = false;
            strUserExecutable = "";
            bIsRunning = false;
            dProgress = 0.0;
            Directory = "";
            SystemName = "AUTODYN";
            iOpen = 0;
            simulationMeshContainer = null;
            UniqueIdentifier = Guid.NewGuid().ToString();
            _solutionState = new ProjectSchematic.Queries.ComponentState(STATE.Unknown, "");
            bLinked = false;
            bStartup = true;
            bIsDirty = true;
            bJustOpened = false;
            bFirstXFer = true;
            bForceUpdate = false;
            bFileChanged = false;
            bWasBatchRunner = false;
            bDuplicating = false;
        }

        /// <summary>
        /// Re-points a missing .ad model at the active project's add-in directory, keeping only the
        /// file name. For example, a stored FileName of C:\old\SYS\ATD\model.ad that no longer
        /// exists becomes &lt;active ATD directory&gt;\model.ad, and Directory becomes that
        /// directory. The rebuilt path is not itself checked for existence. Only when the file
        /// manager reports files to repair is FileReference registered for the new path, or, if its
        /// recorded Location is also missing, unregistered and registered again. A model file that
        /// still exists is left untouched.
        /// </summary>
        public void UpdateFileLocation(IFullContext context)
        {
            // The comparison is case-sensitive, so a name ending in ".AD" is skipped.
            if (FileName.EndsWith(".ad"))
            {
                if (!System.IO.File.Exists(FileName))
                {
                    String systemDirectoryName = GetUniqueSystemDirectoryNameForContainerQuery.InvokeAndWait(context, Container.ContainerReference);                    
                    // The directory comes from the container's system directory name combined with
                    // the ATD add-in folder of the active project.
                    string fileLocation = context.Project.FileManager.GetActiveAddinDirectoryPath(systemDirectoryName, "ATD");
                    this.Directory = fileLocation;
                    string filename = System.IO.Path.GetFileName(this.FileName);
                    this.FileName = fileLocation + "\\" + filename;
                    if (context.Project.FileManager.HasFilesToRepair())
                    {
                        if (this.FileReference == null)
                        {
                            this.FileReference = RegisterFileCommand.InvokeAndWait(context, FileName);
                        }
                        else
                        {
                            string location = DataModelHelper.GetProperty<string>(context, this.FileReference, "Location");
                            if (!System.IO.File.Exists(location))
                            {
                                // The old reference is unregistered first, before FileReference is
                                // overwritten with the registration for the rebuilt path.
                                UnregisterFileCommand.InvokeAndWait(context, this.FileReference, true, false);
                                this.FileReference = RegisterFileCommand.InvokeAndWait(context, FileName);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the same repair steps as the IFullContext overload and is the one the persistence
        /// overrides call. It has one extra branch: when the .ad file exists, FileReference is
        /// replaced by the result of the design point file query for the current reference. That
        /// branch runs even when FileReference is null.
        /// </summary>
        public void UpdateFileLocation(IProtectedContext context)
        {
            if (FileName.EndsWith(".ad"))
            {
                if (!System.IO.File.Exists(FileName))
                {
                    String systemDirectoryName = GetUniqueSystemDirectoryNameForContainerQuery.InvokeAndWait(context, Container.ContainerReference);
                    string fileLocation = context.Project.FileManager.GetActiveAddinDirectoryPath(systemDirectoryName, "ATD");
                    this.Directory = fileLocation;
                    string filename = System.IO.Path.GetFileName(this.FileName);
                    this.FileName = fileLocation + "\\" + filename;
                    if (context.Project.FileManager.HasFilesToRepair())
                    {
                        if (this.FileReference == null)
                        {
                            this.FileReference = RegisterFileCommand.InvokeAndWait(context, FileName);
                        }
                        else
                        {
                            string location = DataModelHelper.GetProperty<string>(context, this.FileReference, "Location");
                            if (!System.IO.File.Exists(location))
                            {
                                UnregisterFileCommand.InvokeAndWait(context, this.FileReference, true, false);
                                this.FileReference = RegisterFileCommand.InvokeAndWait(context, FileName);
                            }
                        }
                    }
                }
                else
                {
                    this.FileReference = GetDesignPointFileQuery.InvokeAndWait(context, FileReference);
                }
            }
        }

        #region Data Access Wrappers
        /// <summary>
        /// Writes the setup into dataPairs under fixed key names that ProcessAugmentedPersistedData
        /// reads back; this class's keys are added before the base class adds its own.
        /// </summary>
        public override void AugmentPersistedData(System.Collections.Generic.IDictionary<String, Object> dataPairs, Core.Commands.IProtectedContext context)
        {                                 
            // Runs first so the path and FileReference written below reflect the current project
            // layout rather than a missing old location.
            UpdateFileLocation(context);

            // Cleared before it is written, so the saved IsDirty is always false.
            bIsDirty = false;
            // The literal text "null" marks an absent reference, and the load side compares
            // against the same text.
            String persistentID = "null";
            if (this.FileReference != null)
            {
                String locationOfFile = DataModelHelper.GetProperty<string>(context, this.FileReference, "Location");
                // Directory and FileName follow the registered file's Location but keep FileName's
                // own leaf: a Location of D:\p\ATD\a.ad with FileName ending in a.ad gives
                // Directory D:\p\ATD and FileName D:\p\ATD\a.ad.
                Directory = System.IO.Path.GetDirectoryName(locationOfFile);
                string filename = System.IO.Path.GetFileName(this.FileName);
                this.FileName = Directory + "\\" + filename;
                persistentID = context.Project.GetPersistentId(FileReference).ToString();
            }
            dataPairs.Add("FileReference", persistentID);
            dataPairs.Add("FileName", FileName);
            dataPairs.Add("Directory", Directory);
            
            // Reset before each reference so that an absent CAERepReference or
            // MaterialConditionsReference is not saved with the previous reference's id.
            persistentID = "null";
            if (CAERepReference != null)
            {
                persistentID = context.Project.GetPersistentId(CAERepReference).ToString();
            }
            dataPairs.Add("CAERepReference", persistentID);
            persistentID = "null";
            if (MaterialConditionsReference != null)
            {
                persistentID = context.Project.GetPersistentId(MaterialConditionsReference).ToString();
            }
            dataPairs.Add("MaterialReference", persistentID);

            dataPairs.Add("IState", iState);
            dataPairs.Add("ComponentState", (int)_solutionState.State);
            dataPairs.Add("UserExe", strUserExecutable);
            dataPairs.Add("HasMaterials", bHasExposedMaterialConditions);
            dataPairs.Add("Progress", dProgress);
            // The key is spelled Systemname on both save and load; renaming it on only one side
            // would leave loads with the constructor's "AUTODYN".
            dataPairs.Add("Systemname", SystemName);

            dataPairs.Add("UniqueID", UniqueIdentifier);

            dataPairs.Add("IsLinked", bLinked);
            dataPairs.Add("IsStartup", bStartup);
            dataPairs.Add("IsDirty", bIsDirty);
            dataPairs.Add("FirstXFer", bFirstXFer);
            dataPairs.Add("ForceUpdate", bForceUpdate);
            dataPairs.Add("FileChanged", bFileChanged);
            dataPairs.Add("WasBatchRunner", bWasBatchRunner);
            dataPairs.Add("IsDuplicating", bDuplicating);
            base.AugmentPersistedData(dataPairs, context);
        }

        /// <summary>
        /// Restores the setup from dataPairs after the base class has loaded its own data.
        /// References come back from persistent ids, and "null" or a missing key gives null.
        /// Runtime state is reset (bIsRunning false, iOpen 0) and bJustOpened is set. A missing key
        /// leaves FileName, Directory, IState, ComponentState, UserExe, Progress, Systemname and
        /// UniqueID at their current values, while the boolean flags fall back to false.
        /// </summary>
        public override void ProcessAugmentedPersistedData(Utilities.Collections.ReadOnlyDictionary<String, Object> dataPairs, Core.Commands.IProtectedContext context)
        {
            base.ProcessAugmentedPersistedData(dataPairs, context);
            bJustOpened = true;
            String id = "null";
            if (dataPairs.ContainsKey("FileName"))
            {
                FileName = (String)dataPairs["FileName"];
            }
            if (dataPairs.ContainsKey("Directory"))
            {
                Directory = (String)dataPairs["Directory"];
            }
            if (dataPairs.ContainsKey("FileReference"))
            {
                id = (String)dataPairs["FileReference"];
                if (id != "null")
                {
                    FileReference = context.Project.GetPersistedDataReference(new PersistentDataId(id));
                    // A reference whose Location is no longer on disk is discarded rather than
                    // kept pointing at a missing file.
                    string fileLocation = DataModelHelper.GetProperty<string>(context, FileReference, "Location");
                    if (!System.IO.File.Exists(fileLocation))
                    {
                        FileReference = null;
                    }
                }
                else
                {
                    FileReference = null;
                }
            }
            else
            {
                FileReference = null;
            }
            if (dataPairs.ContainsKey("CAERepReference"))
            {
                id = (String)dataPairs["CAERepReference"];
                if (id != "null")
                {
                    CAERepReference = context.Project.GetPersistedDataReference(new PersistentDataId(id));
                    string fileLocation = DataModelHelper.GetProperty<string>(context, CAERepReference, "Location");
                    if (!System.IO.File.Exists(fileLocation))
                    {
                        CAERepReference = null;
                    }
                }
                else
                {
                    CAERepReference = null;
                }
            }
            else
            {
                CAERepReference = null;
            }
            if (dataPairs.ContainsKey("MaterialReference"))
            {
                id = (String)dataPairs["MaterialReference"];
                if (id != "null")
                {
                    // There is no existence check here, unlike the two references above.
                    MaterialConditionsReference = context.Project.GetPersistedDataReference(new PersistentDataId(id));
                }
                else
                {
                    MaterialConditionsReference = null;
                }
            }
            else
            {
                MaterialConditionsReference = null;
            }
            if (dataPairs.ContainsKey("IState"))
            {
                iState = (int)dataPairs["IState"];
            }
            if (dataPairs.ContainsKey("ComponentState"))
            {
                _solutionState.State = (STATE)dataPairs["ComponentState"];
            }
            if (dataPairs.ContainsKey("UserExe"))
            {
                strUserExecutable = (String)dataPairs["UserExe"];
            }
            if (dataPairs.ContainsKey("HasMaterials"))
            {
                bHasExposedMaterialConditions = (bool)dataPairs["HasMaterials"];
            }
            else
            {
                bHasExposedMaterialConditions = false;
            }
            bIsRunning = false;
            if (dataPairs.ContainsKey("Progress"))
            {
                dProgress = (double)dataPairs["Progress"];
            }
            if (dataPairs.ContainsKey("Systemname"))
            {
                SystemName = (String)dataPairs["Systemname"];
            }
            iOpen = 0;
            if (dataPairs.ContainsKey("UniqueID"))
            {
                UniqueIdentifier = (String)dataPairs["UniqueID"];
            }
            if (dataPairs.ContainsKey("IsLinked"))
            {
                bLinked = (bool)dataPairs["IsLinked"];
            }
            else
            {
                bLinked = false;
            }
            if (dataPairs.ContainsKey("IsStartup"))
            {

                if (dataPairs.ContainsKey("IsStartup"))
                {
                    bStartup = (bool)dataPairs["IsStartup"];
                }
                else
                {
                    bStartup = false;
                }
            }
            else
            {
                bStartup = false;
            }
            if (dataPairs.ContainsKey("IsDirty"))
            {

                if (dataPairs.ContainsKey("IsDirty"))
                {
                    bIsDirty = (bool)dataPairs["IsDirty"];
                }
                else
                {
                    bIsDirty = false;
                }
            }
            else
            {
                bIsDirty = false;
            }
            // Data without FirstXFer sets the flag to false, not to the constructor's true.
            if (dataPairs.ContainsKey("FirstXFer"))
            {

                if (dataPairs.ContainsKey("FirstXFer"))
                {
                    bFirstXFer = (bool)dataPairs["FirstXFer"];
                }
                else
                {
                    bFirstXFer = true;
                }
            }
            else
            {
                bFirstXFer = false;
            }
            if (dataPairs.ContainsKey("ForceUpdate"))
            {

                if (dataPairs.ContainsKey("ForceUpdate"))
                {
                    bForceUpdate = (bool)dataPairs["ForceUpdate"];
                }
                else
                {
                    bForceUpdate = false;
                }
            }
            else
            {
                bForceUpdate = false;
            }

            if (dataPairs.ContainsKey("FileChanged"))
            {
                if (dataPairs.ContainsKey("FileChanged"))
                {
                    bFileChanged = (bool)dataPairs["FileChanged"];
                }
                else
                {
                    bFileChanged = false;
                }
            }
            else
            {
                bFileChanged = false;
            }

            if (dataPairs.ContainsKey("WasBatchRunner"))
            {
                if (dataPairs.ContainsKey("WasBatchRunner"))
                {
                    bWasBatchRunner = (bool)dataPairs["WasBatchRunner"];
                }
                else
                {
                    bWasBatchRunner = false;
                }
            }
            else
            {
                bWasBatchRunner = false;
            }
            if (dataPairs.ContainsKey("IsDuplicating"))
            {
                if (dataPairs.ContainsKey("IsDuplicating"))
                {
                    bDuplicating = (bool)dataPairs["IsDuplicating"];
                }
                else
                {
                    bDuplicating = false;
                }
            }
            else
            {
                bDuplicating = false;
            }

            // Must stay last because it reads the FileName and FileReference just restored. It
            // rebuilds a missing .ad path, and when the file exists it replaces FileReference
            // through the design point file query.
            UpdateFileLocation(context);

        }
        #endregion

     }

}
