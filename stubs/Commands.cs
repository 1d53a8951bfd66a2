// Stand-in for the host framework (not the host itself): contexts over a project, and commands
// registered by name and run on the caller's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.ProgressMonitoring;

namespace Melmedex.Core.Commands
{
    public interface IExecutionContext
    {
        Project Project { get; }
    }

    public interface IReadLockContainer
    {
        IDisposable ContainerReadLock(DataContainerReference container);
    }

    public interface IQueryContext : IExecutionContext, IReadLockContainer
    {
        CommandAsyncResult InvokeAsync(string name, ArgumentDictionary arguments);
    }

    public interface IProtectedContext : IQueryContext
    {
        CommandAsyncResult InvokeAsync(ICommand command);

        CommandAsyncResult InvokeAsync(InvokeConfiguration configuration, ICommand command);

        CommandAsyncResult InvokeAsync(IProgressMonitor progressMonitor, ICommand command);
    }

    public interface IFullContext : IProtectedContext
    {
        IFullContext CreateCallbackContext();
    }

    public interface ICommand
    {
        void Execute(IFullContext context);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SessionCommandAttribute : Attribute
    {
        public SessionCommandAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Namespace { get; set; }
    }

    /// <summary> Commands run when invoked, so by the time this is returned there is nothing left to wait for. </summary>
    public sealed class CommandAsyncResult
    {
        public void Wait()
        {
        }
    }

    public class InvokeConfiguration
    {
        public bool WillBeWaitedFor { get; set; }

        public IProgressMonitor ProgressMonitor { get; set; }

        public InvokeConfiguration Clone()
        {
            return (InvokeConfiguration)MemberwiseClone();
        }
    }

    public class ArgumentDictionary : Dictionary<string, object>
    {
    }

    public static class CurrentContext
    {
        /// <summary> The root context of the open project. </summary>
        public static IFullContext AsCommandContext { get; internal set; }
    }

    public class CommandManager
    {
        private readonly Dictionary<string, Type> commands = new Dictionary<string, Type>();

        /// <summary> The root context of the open project. </summary>
        public IFullContext RootContext { get; internal set; }

        /// <summary> Registers by name every command class of the calling assembly. </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterAllFromExecutingAssembly()
        {
            foreach (Type type in Assembly.GetCallingAssembly().GetTypes().Where(t => typeof(ICommand).IsAssignableFrom(t)))
            {
                SessionCommandAttribute command = type.GetCustomAttribute<SessionCommandAttribute>();
                if (command != null)
                {
                    commands[command.Name] = type;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnregisterAllFromExecutingAssembly()
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            foreach (string name in commands.Where(c => c.Value.Assembly == assembly).Select(c => c.Key).ToList())
            {
                commands.Remove(name);
            }
        }

        internal ICommand Create(string name)
        {
            Type type;
            if (!commands.TryGetValue(name, out type))
            {
                throw new InvalidOperationException("No command is registered under the name " + name);
            }
            return (ICommand)Activator.CreateInstance(type);
        }
    }

    /// <summary> The one context of the stand-in: every kind of context over a project. </summary>
    public sealed class ProjectContext : IFullContext
    {
        private readonly CommandManager commandManager;

        internal ProjectContext(Project project, CommandManager commandManager)
        {
            Project = project;
            this.commandManager = commandManager;
        }

        public Project Project { get; }

        public IDisposable ContainerReadLock(DataContainerReference container)
        {
            return Project.Container(container).LockForReads();
        }

        /// <summary> The commands invoked by name here take no arguments, so none are handed on. </summary>
        public CommandAsyncResult InvokeAsync(string name, ArgumentDictionary arguments)
        {
            return InvokeAsync(commandManager.Create(name));
        }

        public CommandAsyncResult InvokeAsync(ICommand command)
        {
            command.Execute(this);
            return new CommandAsyncResult();
        }

        public CommandAsyncResult InvokeAsync(InvokeConfiguration configuration, ICommand command)
        {
            return InvokeAsync(command);
        }

        public CommandAsyncResult InvokeAsync(IProgressMonitor progressMonitor, ICommand command)
        {
            return InvokeAsync(command);
        }

        public IFullContext CreateCallbackContext()
        {
            return new ProjectContext(Project, commandManager);
        }
    }
}

namespace Melmedex.Core.ProgressMonitoring
{
    public interface IProgressMonitor
    {
    }
}
