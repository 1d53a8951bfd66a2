using System;

using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.Commands;

namespace Melmedex.AUTODYN.DataModel
{   
    [System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
    public class AUTODYNSolutionDataObjectEntityReader
    {
        public const string TypeString = "AutodynSetup";
        protected readonly DataReference _entity;

        private readonly IReadDataModel _project;
        public AUTODYNSolutionDataObjectEntityReader(DataReference entityReference, IReadDataModel project)
        {

            if (entityReference.Type != TypeString)
            {
                throw new ArgumentException("Expected entity of type AUTODYNSolutionDataObject, got " + entityReference.DataIdentifier, "entityReference");
            }

            _entity = entityReference;

            _project = project;
        }

        public string FileName
        {
            get
            {
                return (string)_project.GetProperty(_entity, "FileName");
            }
        }

        public string Directory
        {
            get
            {
                return (string)_project.GetProperty(_entity, "Directory");
            }
        }

        public DataReference FileReference
        {
            get
            {
                return (DataReference)_project.GetProperty(_entity, "FileReference");
            }
        }

        public DataReference CAERepReference
        {
            get
            {
                return (DataReference)_project.GetProperty(_entity, "CAERepReference");
            }
        }

        public string JobId
        {
            get
            {
                return (string)_project.GetProperty(_entity, "JobId");
            }
        }

        public DataReference MaterialConditionsReference
        {
            get
            {
                return (DataReference)_project.GetProperty(_entity, "MaterialConditionsReference");
            }
        }

        public int iState
        {
            get
            {
                return (int)_project.GetProperty(_entity, "iState");
            }
        }

        public string strUserExecutable
        {
            get
            {
                return (string)_project.GetProperty(_entity, "strUserExecutable");
            }
        }

        public bool bHasExposedMaterialConditions
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bHasExposedMaterialConditions");
            }
        }

        public bool bIsRunning
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bIsRunning");
            }
        }

        public double dProgress
        {
            get
            {
                return (double)_project.GetProperty(_entity, "dProgress");
            }
        }

        public string SystemName
        {
            get
            {
                return (string)_project.GetProperty(_entity, "SystemName");
            }
        }

        public int iOpen
        {
            get
            {
                return (int)_project.GetProperty(_entity, "iOpen");
            }
        }

        public DataContainerReference simulationMeshContainer
        {
            get
            {
                return (DataContainerReference)_project.GetProperty(_entity, "simulationMeshContainer");
            }
        }

        public string UniqueIdentifier
        {
            get
            {
                return (string)_project.GetProperty(_entity, "UniqueIdentifier");
            }
        }

        public bool bLinked
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bLinked");
            }
        }

        public bool bStartup
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bStartup");
            }
        }

        public bool bIsDirty
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bIsDirty");
            }
        }

        public bool bJustOpened
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bJustOpened");
            }
        }

        public bool bFirstXFer
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bFirstXFer");
            }
        }

        public bool bForceUpdate
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bForceUpdate");
            }
        }

        public bool bFileChanged
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bFileChanged");
            }
        }

        public bool bWasBatchRunner
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bWasBatchRunner");
            }
        }

        public bool bDuplicating
        {
            get
            {
                return (bool)_project.GetProperty(_entity, "bDuplicating");
            }
        }

        public object _solutionState
        {
            get
            {
                return _project.GetProperty(_entity, "_solutionState");
            }
        }
        public static string GetFileName(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).FileName;
        }
        public static void SetFileName(DataReference entity, string FileName, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).FileName = FileName;
        }
        public static string GetDirectory(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).Directory;
        }
        public static void SetDirectory(DataReference entity, string Directory, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).Directory = Directory;
        }
        public static DataReference GetFileReference(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).FileReference;
        }
        public static void SetFileReference(DataReference entity, DataReference FileReference, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).FileReference = FileReference;
        }
        public static DataReference GetCAERepReference(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).CAERepReference;
        }
        public static void SetCAERepReference(DataReference entity, DataReference CAERepReference, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).CAERepReference = CAERepReference;
        }
        public static string GetJobId(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).JobId;
        }
        public static void SetJobId(DataReference entity, string JobId, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).JobId = JobId;
        }
        public static DataReference GetMaterialConditionsReference(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).MaterialConditionsReference;
        }
        public static void SetMaterialConditionsReference(DataReference entity, DataReference MaterialConditionsReference, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).MaterialConditionsReference = MaterialConditionsReference;
        }
        public static int GetiState(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).iState;
        }
        public static void SetiState(DataReference entity, int iState, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).iState = iState;
        }
        public static string GetstrUserExecutable(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).strUserExecutable;
        }
        public static void SetstrUserExecutable(DataReference entity, string strUserExecutable, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).strUserExecutable = strUserExecutable;
        }
        public static bool GetbHasExposedMaterialConditions(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bHasExposedMaterialConditions;
        }
        public static void SetbHasExposedMaterialConditions(DataReference entity, bool bHasExposedMaterialConditions, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bHasExposedMaterialConditions = bHasExposedMaterialConditions;
        }
        public static bool GetbIsRunning(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bIsRunning;
        }
        public static void SetbIsRunning(DataReference entity, bool bIsRunning, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bIsRunning = bIsRunning;
        }
        public static double GetdProgress(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).dProgress;
        }
        public static void SetdProgress(DataReference entity, double dProgress, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).dProgress = dProgress;
        }
        public static string GetSystemName(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).SystemName;
        }
        public static void SetSystemName(DataReference entity, string SystemName, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).SystemName = SystemName;
        }
        public static int GetiOpen(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).iOpen;
        }
        public static void SetiOpen(DataReference entity, int iOpen, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).iOpen = iOpen;
        }
        public static DataContainerReference GetsimulationMeshContainer(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).simulationMeshContainer;
        }
        public static void SetsimulationMeshContainer(DataReference entity, DataContainerReference simulationMeshContainer, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).simulationMeshContainer = simulationMeshContainer;
        }
        public static string GetUniqueIdentifier(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).UniqueIdentifier;
        }
        public static void SetUniqueIdentifier(DataReference entity, string UniqueIdentifier, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).UniqueIdentifier = UniqueIdentifier;
        }
        public static bool GetbLinked(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bLinked;
        }
        public static void SetbLinked(DataReference entity, bool bLinked, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bLinked = bLinked;
        }
        public static bool GetbStartup(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bStartup;
        }
        public static void SetbStartup(DataReference entity, bool bStartup, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bStartup = bStartup;
        }
        public static bool GetbIsDirty(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bIsDirty;
        }
        public static void SetbIsDirty(DataReference entity, bool bIsDirty, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bIsDirty = bIsDirty;
        }
        public static bool GetbJustOpened(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bJustOpened;
        }
        public static void SetbJustOpened(DataReference entity, bool bJustOpened, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bJustOpened = bJustOpened;
        }
        public static bool GetbFirstXFer(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bFirstXFer;
        }
        public static void SetbFirstXFer(DataReference entity, bool bFirstXFer, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bFirstXFer = bFirstXFer;
        }
        public static bool GetbForceUpdate(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bForceUpdate;
        }
        public static void SetbForceUpdate(DataReference entity, bool bForceUpdate, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bForceUpdate = bForceUpdate;
        }
        public static bool GetbFileChanged(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bFileChanged;
        }
        public static void SetbFileChanged(DataReference entity, bool bFileChanged, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bFileChanged = bFileChanged;
        }
        public static bool GetbWasBatchRunner(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bWasBatchRunner;
        }
        public static void SetbWasBatchRunner(DataReference entity, bool bWasBatchRunner, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bWasBatchRunner = bWasBatchRunner;
        }
        public static bool GetbDuplicating(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project).bDuplicating;
        }
        public static void SetbDuplicating(DataReference entity, bool bDuplicating, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project).bDuplicating = bDuplicating;
        }
        public static object Get_solutionState(DataReference entity, IReadDataModel project)
        {
            return new AUTODYNSolutionDataObjectEntityReader(entity, project)._solutionState;
        }
        public static void Set_solutionState(DataReference entity, object _solutionState, Project project)
        {
            new AUTODYNSolutionDataObjectEntityWriter(entity, project)._solutionState = _solutionState;
        }
    }
}
