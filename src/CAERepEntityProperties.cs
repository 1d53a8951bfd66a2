namespace Melmedex.AUTODYN.DataModel
{
    [System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
    public static class CAERepEntityProperties
    {
        public const string MeshFileReference = "MeshFileReference";
    }
}
