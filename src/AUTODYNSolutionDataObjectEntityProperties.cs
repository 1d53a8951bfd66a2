namespace Melmedex.AUTODYN.DataModel
{
    [System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
    public static class AUTODYNSolutionDataObjectEntityProperties
    {
        public const string FileName = "FileName";
        public const string Directory = "Directory";
        public const string FileReference = "FileReference";
        public const string CAERepReference = "CAERepReference";
        public const string JobId = "JobId";
        public const string MaterialConditionsReference = "MaterialConditionsReference";
        public const string iState = "iState";
        public const string strUserExecutable = "strUserExecutable";
        public const string bHasExposedMaterialConditions = "bHasExposedMaterialConditions";
        public const string bIsRunning = "bIsRunning";
        public const string dProgress = "dProgress";
        public const string SystemName = "SystemName";
        public const string iOpen = "iOpen";
        public const string simulationMeshContainer = "simulationMeshContainer";
        public const string UniqueIdentifier = "UniqueIdentifier";
        public const string bLinked = "bLinked";
        public const string bStartup = "bStartup";
        public const string bIsDirty = "bIsDirty";
        public const string bJustOpened = "bJustOpened";
        public const string bFirstXFer = "bFirstXFer";
        public const string bForceUpdate = "bForceUpdate";
        public const string bFileChanged = "bFileChanged";
        public const string bWasBatchRunner = "bWasBatchRunner";
        public const string bDuplicating = "bDuplicating";
        public const string _solutionState = "_solutionState";
    }
}
