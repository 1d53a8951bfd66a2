// Stand-in for the host framework (not the host itself): a project held in memory over a folder,
// its registered files and the queries and commands on them that the add-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataSpecs;
using Melmedex.Core.FileManagement;

namespace Melmedex.Core.DataModel.ProjectSystem
{
    public interface IReadDataModel
    {
        object GetProperty(DataReference reference, string name);

        object GetContainerObject(DataContainerReference container, object key);
    }

    public class Project : IReadDataModel
    {
        internal const string FilesContainerType = "Melmedex.Core.FileManagement:Files";

        private readonly List<ContainerEntry> containers = new List<ContainerEntry>();

        internal Project(string folder)
        {
            Folder = folder;
            FileManager = new FileManager(this);
            Files = new DataObjectContainer(FilesContainerType);
            AddContainer(Files, "Files", "Files");
        }

        internal string Folder { get; }

        /// <summary> Holds the registered files; saved apart from the other containers. </summary>
        internal DataObjectContainer Files { get; }

        public FileManager FileManager { get; }

        internal IEnumerable<DataObjectContainer> Containers
        {
            get { return containers.Select(c => c.Container).Where(c => c != Files).ToList(); }
        }

        internal DataContainerReference AddContainer(DataObjectContainer container, string name, string baseName)
        {
            if (FindContainer(name) != null)
            {
                throw new InvalidOperationException("The project already holds a container named " + name);
            }
            container.ContainerReference = new DataContainerReference(name, baseName);
            containers.Add(new ContainerEntry { Container = container });
            return container.ContainerReference;
        }

        internal DataContainerReference FindContainer(string name)
        {
            return containers.Select(c => c.Container.ContainerReference).FirstOrDefault(c => c.Name == name);
        }

        internal DataObjectContainer Container(DataContainerReference reference)
        {
            return Entry(reference).Container;
        }

        internal void ReKeyContainer(DataContainerReference reference, object key)
        {
            Entry(reference).Key = key;
        }

        public object GetProperty(DataReference reference, string name)
        {
            DataObject target = Find(reference);
            return target.GetType().GetField(name).GetValue(target);
        }

        public void SetProperties(DataReference reference, IDictionary<string, object> values)
        {
            DataObject target = Find(reference);
            foreach (KeyValuePair<string, object> value in values)
            {
                target.GetType().GetField(value.Key).SetValue(target, value.Value);
            }
        }

        public bool Implements<T>(DataReference reference)
        {
            return Find(reference) is T;
        }

        public T Bind<T>(DataReference reference)
        {
            return (T)(object)Find(reference);
        }

        public TypeSpec GetTypeSpec(DataReference reference)
        {
            return new TypeSpec(Find(reference).GetType(), reference.Type);
        }

        public IEnumerable<DataReference> GetAllDataReferences(DataContainerReference container)
        {
            return Container(container).GetAllDataObjects().Select(o => o.Reference).ToList();
        }

        public IEnumerable<DataContainerReference> GetContainersByType(string type)
        {
            return containers.Where(c => c.Container.Type == type).Select(c => c.Container.ContainerReference).ToList();
        }

        public string GetContainerType(DataContainerReference container)
        {
            return Container(container).Type;
        }

        /// <summary> The container object, for the key that the container was re-keyed with only. </summary>
        public object GetContainerObject(DataContainerReference container, object key)
        {
            ContainerEntry entry = Entry(container);
            return Equals(entry.Key, key) ? entry.Container : null;
        }

        public PersistentDataId GetPersistentId(DataReference reference)
        {
            return new PersistentDataId(Find(reference).PersistentId);
        }

        public DataReference GetPersistedDataReference(PersistentDataId id)
        {
            DataObject target = containers.SelectMany(c => c.Container.GetAllDataObjects()).FirstOrDefault(o => o.PersistentId == id.ToString());
            if (target == null)
            {
                throw new ArgumentException("No data object has the persistent id " + id);
            }
            return target.Reference;
        }

        internal DataObject Find(DataReference reference)
        {
            if (!Container(reference.Container).Holds(reference.Target))
            {
                throw new ArgumentException("The project holds no data object " + reference);
            }
            return reference.Target;
        }

        private ContainerEntry Entry(DataContainerReference reference)
        {
            ContainerEntry entry = containers.FirstOrDefault(c => c.Container.ContainerReference == reference);
            if (entry == null)
            {
                throw new ArgumentException("The project holds no container " + reference);
            }
            return entry;
        }

        private sealed class ContainerEntry
        {
            public DataObjectContainer Container;
            public object Key;
        }
    }
}

namespace Melmedex.Core.FileManagement
{
    [Flags]
    public enum FileCategory
    {
        Output = 1
    }

    /// <summary> A registered file of the project. </summary>
    [DataEntity("File")]
    public class FileEntity : DataObject
    {
        [Spec]
        public string Location;

        public FileEntity(string name, DataObjectContainer container)
            : base(name, container)
        {
        }
    }

    public class FileManager
    {
        private readonly Melmedex.Core.DataModel.ProjectSystem.Project project;

        internal FileManager(Melmedex.Core.DataModel.ProjectSystem.Project project)
        {
            this.project = project;
        }

        /// <summary> The folder dp0/systemDirectory/addinDirectory of the project, made if missing. </summary>
        public string GetActiveAddinDirectoryPath(string systemDirectory, string addinDirectory)
        {
            return Directory.CreateDirectory(Path.Combine(project.Folder, "dp0", systemDirectory, addinDirectory)).FullName;
        }

        /// <summary> True while a registered file is missing on disk. </summary>
        public bool HasFilesToRepair()
        {
            return project.Files.GetAllDataObjects().Cast<FileEntity>().Any(f => !File.Exists(f.Location));
        }
    }
}

namespace Melmedex.Core.FileManagement.Commands
{
    public static class RegisterFileCommand
    {
        public static DataReference InvokeAndWait(IProtectedContext context, string path)
        {
            FileEntity file = new FileEntity(Guid.NewGuid().ToString("N"), context.Project.Files);
            file.Location = path;
            return file.Reference;
        }
    }

    public static class UnregisterFileCommand
    {
        /// <summary> Drops the registration; the two flags are the host's own and change nothing here. </summary>
        public static void InvokeAndWait(IProtectedContext context, DataReference file, bool firstFlag, bool secondFlag)
        {
            context.Project.Files.Remove(context.Project.Find(file));
        }
    }
}

namespace Melmedex.Core.FileManagement.Queries
{
    public static class GetDesignPointFileQuery
    {
        /// <summary> The project has one design point, so its copy of a file is the file itself. </summary>
        public static DataReference InvokeAndWait(IQueryContext context, DataReference file)
        {
            return file;
        }
    }
}

namespace Melmedex.Addins.Infrastructure.StaticHelpers
{
    public static class DataModelHelper
    {
        public static T GetProperty<T>(IQueryContext context, DataReference reference, string name)
        {
            return (T)context.Project.GetProperty(reference, name);
        }
    }
}

namespace Melmedex.ProjectSchematic
{
    public enum State
    {
        Unknown
    }
}

namespace Melmedex.ProjectSchematic.Queries
{
    public class ComponentState
    {
        public ComponentState(State state, string text)
        {
            State = state;
            Text = text;
        }

        public State State { get; set; }

        public string Text { get; }
    }

    public static class GetUniqueSystemDirectoryNameForContainerQuery
    {
        /// <summary> A system's folder is named after its container. </summary>
        public static string InvokeAndWait(IQueryContext context, DataContainerReference container)
        {
            return container.Name;
        }
    }
}
