namespace Melmedex.AUTODYN.DataModel
{
    [System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
    public static class AUTODYNResultsDataObjectEntityProperties
    {
        public const string iState = "iState";
        public const string _resultsState = "_resultsState";
        public const string bDuplicating = "bDuplicating";
    }
}
