using System.Collections.Generic;

using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.Commands;

namespace Melmedex.AUTODYN.DataModel
{   
    [System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
    public class AUTODYNSolutionDataObjectEntityWriter : AUTODYNSolutionDataObjectEntityReader
    {

        private readonly Project _project;

        public AUTODYNSolutionDataObjectEntityWriter(DataReference entityReference, Project project)
            : base(entityReference, project)
        {
            _project = project;
        }

        public new string FileName
        {
            get
            {
                return base.FileName;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "FileName", value }
                });
            }
        }

        public new string Directory
        {
            get
            {
                return base.Directory;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "Directory", value }
                });
            }
        }

        public new DataReference FileReference
        {
            get
            {
                return base.FileReference;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "FileReference", value }
                });
            }
        }

        public new DataReference CAERepReference
        {
            get
            {
                return base.CAERepReference;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "CAERepReference", value }
                });
            }
        }

        public new string JobId
        {
            get
            {
                return base.JobId;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "JobId", value }
                });
            }
        }

        public new DataReference MaterialConditionsReference
        {
            get
            {
                return base.MaterialConditionsReference;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "MaterialConditionsReference", value }
                });
            }
        }

        public new int iState
        {
            get
            {
                return base.iState;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "iState", value }
                });
            }
        }

        public new string strUserExecutable
        {
            get
            {
                return base.strUserExecutable;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "strUserExecutable", value }
                });
            }
        }

        public new bool bHasExposedMaterialConditions
        {
            get
            {
                return base.bHasExposedMaterialConditions;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bHasExposedMaterialConditions", value }
                });
            }
        }

        public new bool bIsRunning
        {
            get
            {
                return base.bIsRunning;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bIsRunning", value }
                });
            }
        }

        public new double dProgress
        {
            get
            {
                return base.dProgress;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "dProgress", value }
                });
            }
        }

        public new string SystemName
        {
            get
            {
                return base.SystemName;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "SystemName", value }
                });
            }
        }

        public new int iOpen
        {
            get
            {
                return base.iOpen;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "iOpen", value }
                });
            }
        }

        public new DataContainerReference simulationMeshContainer
        {
            get
            {
                return base.simulationMeshContainer;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "simulationMeshContainer", value }
                });
            }
        }

        public new string UniqueIdentifier
        {
            get
            {
                return base.UniqueIdentifier;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "UniqueIdentifier", value }
                });
            }
        }

        public new bool bLinked
        {
            get
            {
                return base.bLinked;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bLinked", value }
                });
            }
        }

        public new bool bStartup
        {
            get
            {
                return base.bStartup;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bStartup", value }
                });
            }
        }

        public new bool bIsDirty
        {
            get
            {
                return base.bIsDirty;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bIsDirty", value }
                });
            }
        }

        public new bool bJustOpened
        {
            get
            {
                return base.bJustOpened;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bJustOpened", value }
                });
            }
        }

        public new bool bFirstXFer
        {
            get
            {
                return base.bFirstXFer;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bFirstXFer", value }
                });
            }
        }

        public new bool bForceUpdate
        {
            get
            {
                return base.bForceUpdate;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bForceUpdate", value }
                });
            }
        }

        public new bool bFileChanged
        {
            get
            {
                return base.bFileChanged;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bFileChanged", value }
                });
            }
        }

        public new bool bWasBatchRunner
        {
            get
            {
                return base.bWasBatchRunner;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bWasBatchRunner", value }
                });
            }
        }

        public new bool bDuplicating
        {
            get
            {
                return base.bDuplicating;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "bDuplicating", value }
                });
            }
        }

        public new object _solutionState
        {
            get
            {
                return base._solutionState;
            }

            set
            {
                _project.SetProperties(_entity, new Dictionary<string, object>
                {
                    { "_solutionState", value }
                });
            }
        }
    }
}
