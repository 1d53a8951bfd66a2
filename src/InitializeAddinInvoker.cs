using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;

namespace Melmedex.AUTODYN.DataModel
{
    [System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
    public class InitializeAddinInvoker
    {
        public static Melmedex.Core.Commands.CommandAsyncResult InvokeAsync(IProtectedContext context)
        {
            var invoker = new InitializeAddinInvoker();

            return ((IQueryContext)context).InvokeAsync(Name, invoker._args);
        }

        public static void InvokeAndWait(IProtectedContext context)
        {
            var invoker = new InitializeAddinInvoker();

            ((IQueryContext)context).InvokeAsync(Name, invoker._args).Wait();
        }

        public static InitializeAddinInvoker Create()
        {
            return new InitializeAddinInvoker();
        }

        private Melmedex.Core.Commands.ArgumentDictionary _args = new Melmedex.Core.Commands.ArgumentDictionary();

        public InitializeAddinInvoker()
        {

        }

        public static string Name = "InitializeAddin";
    }
}
