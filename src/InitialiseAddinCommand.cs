/*
 * Defines a session command, registered as InitializeAddin under the Autodyn namespace, whose only
 * work is to give the add-in a callback context. The static InvokeAsync overloads each build a
 * fresh command and hand it either to the context passed in or to CurrentContext.AsCommandContext,
 * returning the CommandAsyncResult without waiting. The matching InvokeAndWait overloads set
 * WillBeWaitedFor on their configuration and block on Wait until the run ends. When the context
 * runs the command, Execute creates a callback context from the full context it receives and
 * assigns it to Addin.CommandContext, where later add-in code can reach it.
 */
namespace Melmedex.AUTODYN.DataModel
{
    #region Init

    [global::Melmedex.Core.Commands.SessionCommandAttribute("InitializeAddin", 
        Namespace="Autodyn")] 
    public class InitialiseAddinCommand : global::Melmedex.Core.Commands.ICommand
    {
        #region InvokeAsync-InvokeAndWait
        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public bool _IsArgListProcessed_ = false;
        
        /// <summary>
        /// Backing list shared by _SpecifiedArguments_ and _arguments_; it stays null until the
        /// setter runs or _arguments_ is first read.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        private global::System.Collections.Generic.List<string> _argumentsList_ = null;

        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public global::System.Collections.Generic.IEnumerable<string> _SpecifiedArguments_
        {
            // Returns null when neither the setter nor _arguments_ has run yet, so callers must
            // allow for a missing list.
            get
            {
                return _argumentsList_;
            }
            // Copies the given sequence into a new list, so later changes to the caller's
            // collection are not seen here; a null value makes the List constructor throw
            // ArgumentNullException.
            set
            {
                _argumentsList_ = new global::System.Collections.Generic.List<string>(value);
            }
        }

        /// <summary>
        /// Returns as soon as the command is submitted; the returned result is the only handle for
        /// following the run.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static global::Melmedex.Core.Commands.CommandAsyncResult InvokeAsync(global::Melmedex.Core.Commands.IProtectedContext context)
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            return context.InvokeAsync(command);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static void InvokeAndWait(global::Melmedex.Core.Commands.IProtectedContext context)
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            // A new configuration carries only the wait flag, so every other setting keeps the
            // InvokeConfiguration defaults.
            global::Melmedex.Core.Commands.InvokeConfiguration invokeConfiguration = new global::Melmedex.Core.Commands.InvokeConfiguration();
            invokeConfiguration.WillBeWaitedFor = true;
            context.InvokeAsync(invokeConfiguration, command).Wait();
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static global::Melmedex.Core.Commands.CommandAsyncResult InvokeAsync(global::Melmedex.Core.Commands.IProtectedContext context, global::Melmedex.Core.ProgressMonitoring.IProgressMonitor progressMonitor)
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            return context.InvokeAsync(progressMonitor, command);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static void InvokeAndWait(global::Melmedex.Core.Commands.IProtectedContext context, global::Melmedex.Core.ProgressMonitoring.IProgressMonitor progressMonitor)
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            global::Melmedex.Core.Commands.InvokeConfiguration invokeConfiguration = new global::Melmedex.Core.Commands.InvokeConfiguration();
            invokeConfiguration.WillBeWaitedFor = true;
            // Same as the overload above, with the progress monitor carried inside the
            // configuration rather than passed as its own argument.
            invokeConfiguration.ProgressMonitor = progressMonitor;
            context.InvokeAsync(invokeConfiguration, command).Wait();
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static global::Melmedex.Core.Commands.CommandAsyncResult InvokeAsync(global::Melmedex.Core.Commands.IProtectedContext context, global::Melmedex.Core.Commands.InvokeConfiguration invokeConfiguration)
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            return context.InvokeAsync(invokeConfiguration, command);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static void InvokeAndWait(global::Melmedex.Core.Commands.IProtectedContext context, global::Melmedex.Core.Commands.InvokeConfiguration invokeConfiguration)
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            // Sets the flag on the copy returned by Clone, so the configuration the caller passed
            // in is not changed by this call.
            invokeConfiguration = invokeConfiguration.Clone();
            invokeConfiguration.WillBeWaitedFor = true;
            context.InvokeAsync(invokeConfiguration, command).Wait();
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static global::Melmedex.Core.Commands.CommandAsyncResult InvokeAsync()
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            // With no context argument, the command goes to CurrentContext.AsCommandContext
            // instead.
            return global::Melmedex.Core.Commands.CurrentContext.AsCommandContext.InvokeAsync(command);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static void InvokeAndWait()
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            global::Melmedex.Core.Commands.InvokeConfiguration invokeConfiguration = new global::Melmedex.Core.Commands.InvokeConfiguration();
            invokeConfiguration.WillBeWaitedFor = true;
            global::Melmedex.Core.Commands.CurrentContext.AsCommandContext.InvokeAsync(invokeConfiguration, command).Wait();
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static global::Melmedex.Core.Commands.CommandAsyncResult InvokeAsync(global::Melmedex.Core.Commands.InvokeConfiguration invokeConfiguration)
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            return global::Melmedex.Core.Commands.CurrentContext.AsCommandContext.InvokeAsync(invokeConfiguration, command);
        }


        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static void InvokeAndWait(global::Melmedex.Core.Commands.InvokeConfiguration invokeConfiguration)
        {
            InitialiseAddinCommand command = new InitialiseAddinCommand();
            // Cloned for the same reason as the context overload: only the local copy gets
            // WillBeWaitedFor.
            invokeConfiguration = invokeConfiguration.Clone();
            invokeConfiguration.WillBeWaitedFor = true;
            global::Melmedex.Core.Commands.CurrentContext.AsCommandContext.InvokeAsync(invokeConfiguration, command).Wait();
        }
        #endregion
        
        /// <summary>
        /// Returns a command that has not been submitted; nothing runs until it is passed to a
        /// context's InvokeAsync.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static InitialiseAddinCommand Create()
        {
            return new InitialiseAddinCommand();
        }
        /// <summary>
        /// Runs when the context executes the command; each run overwrites Addin.CommandContext, so
        /// a second run replaces the callback context stored by the first.
        /// </summary>
        public void Execute(global::Melmedex.Core.Commands.IFullContext context)
        {
            Addin.CommandContext = context.CreateCallbackContext();
        }
        
        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        public static string _GetDocumentation_(string paramName)
        {
            // An empty name asks for the command's own documentation; any other name yields null,
            // and a null name throws NullReferenceException when Length is read.
            if (paramName.Length == 0)
            {
                return @"<summary>
 This is the InitialiseAddin class definition.
 </summary>";
            }
            return null;
        }
        
        [global::System.CodeDom.Compiler.GeneratedCode("Melmedex.Core.CodeGeneration", "0.0")]
        private global::System.Collections.Generic.List<string> _arguments_
        {
            get
            {
                // Created on first read, so callers of this property always get a list, and
                // _SpecifiedArguments_ then returns that same instance.
                if (_argumentsList_ == null)
                {
                    _argumentsList_ = new global::System.Collections.Generic.List<string>();
                }
                return _argumentsList_;
            }
        }
    }
    #endregion
}
