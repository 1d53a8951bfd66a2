// Stand-in for the host framework (not the host itself): the host's part in loading an add-in,
// making its containers, and saving, reopening and importing a project, all in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.DataSpecs;
using Melmedex.Core.FileManagement;
using Melmedex.Core.Persistence;
using Melmedex.Core.Persistence.Migration;
using Melmedex.Core.Persistence.ProjectImport;

namespace Melmedex.Core
{
    /// <summary> Keeps types to make instances of, each type once. </summary>
    public static class Factory<T>
    {
        private static readonly List<Type> types = new List<Type>();

        public static void RegisterType(Type type)
        {
            if (!types.Contains(type))
            {
                types.Add(type);
            }
        }

        public static IEnumerable<T> CreateAll()
        {
            return types.Select(t => (T)Activator.CreateInstance(t)).ToList();
        }
    }
}

namespace Melmedex.Core.Persistence
{
    public enum PersistenceScope
    {
        Project,
        Global
    }

    public class PersistenceContext
    {
        private readonly Project project;

        internal PersistenceContext(Project project)
        {
            this.project = project;
        }

        /// <summary> From now on the project hands out the container object for this key only. </summary>
        public void ReKeyContainer(DataContainerReference reference, object key)
        {
            project.ReKeyContainer(reference, key);
        }
    }

    public interface IStorageObjectReader
    {
    }

    public interface IStorageObjectWriter
    {
    }

    /// <summary> A saved project: its registered files and its other containers. </summary>
    public sealed class ProjectStorage : IStorageObjectReader, IStorageObjectWriter
    {
        public List<StoredDataObject> Files { get; } = new List<StoredDataObject>();

        public List<StoredContainer> Containers { get; } = new List<StoredContainer>();
    }

    public sealed class StoredContainer
    {
        public string Type { get; set; }

        public string Name { get; set; }

        public string BaseName { get; set; }

        public List<StoredDataObject> DataObjects { get; } = new List<StoredDataObject>();
    }

    /// <summary>
    /// A saved data object. SpecValues keeps a reference as its PersistentDataId and a container
    /// reference as its name; CustomData is what AugmentPersistedData filled.
    /// </summary>
    public sealed class StoredDataObject
    {
        public string Type { get; set; }

        public string Name { get; set; }

        public string PersistentId { get; set; }

        public Dictionary<string, object> SpecValues { get; } = new Dictionary<string, object>();

        public Dictionary<string, object> CustomData { get; set; }
    }
}

namespace Melmedex.Core.Persistence.Migration
{
    public class MigrationHandlerForEntityTypeRename
    {
        public MigrationHandlerForEntityTypeRename(string type, PersistenceScope scope, IEnumerable<string> oldEntityTypes, string newEntityType, string newModelName)
        {
            Type = type;
            Scope = scope;
            OldEntityTypes = oldEntityTypes;
            NewEntityType = newEntityType;
            NewModelName = newModelName;
        }

        public string Type { get; }

        public PersistenceScope Scope { get; }

        public IEnumerable<string> OldEntityTypes { get; }

        public string NewEntityType { get; }

        public string NewModelName { get; }

        public Version TargetPersistableModelVersion { get; set; }

        public Version TargetFrameworkVersion { get; set; }
    }

    public class MigrationManager
    {
        private readonly List<MigrationHandlerForEntityTypeRename> handlers = new List<MigrationHandlerForEntityTypeRename>();

        public IEnumerable<MigrationHandlerForEntityTypeRename> Handlers
        {
            get { return handlers; }
        }

        public void RegisterMigrationHandler(MigrationHandlerForEntityTypeRename handler)
        {
            handlers.Add(handler);
        }
    }
}

namespace Melmedex.Core.Persistence.ProjectImport
{
    public enum PropertyType
    {
        Part
    }

    public class GetNamesToHandleArgs
    {
    }

    public interface IContainerAndDirectoryRenaming
    {
        /// <summary> Only the incoming containers whose names were taken. </summary>
        IDictionary<string, string> OldContainerNameToNewContainerName { get; }

        ProjectStorage IncomingBaseDpStorage { get; }
    }

    public interface IHandleContainerAndDirectoryRenaming
    {
        void GetNamesToHandle(GetNamesToHandleArgs getNamesToHandleArgs);

        void HandleRenaming(IContainerAndDirectoryRenaming renaming);
    }

    public static class ProjectPersistDataHelper
    {
        public static IEnumerable<StoredContainer> GetContainersByType(ProjectStorage storage, string type)
        {
            return storage.Containers.Where(c => c.Type == type).ToList();
        }

        public static IEnumerable<StoredDataObject> GetDataObjectsByType(StoredContainer container, string type)
        {
            return container.DataObjects.Where(o => o.Type == type).ToList();
        }

        /// <summary> A copy: changes reach the storage through WriteDataObjectCustomData only. </summary>
        public static Dictionary<string, object> ReadDataObjectCustomData(StoredDataObject dataObject)
        {
            return Copy(dataObject.CustomData);
        }

        public static void WriteDataObjectCustomData(Dictionary<string, object> customData, StoredDataObject dataObject)
        {
            dataObject.CustomData = customData;
        }

        private static Dictionary<string, object> Copy(Dictionary<string, object> data)
        {
            return data.ToDictionary(p => p.Key, p => p.Value is Dictionary<string, object> inner ? Copy(inner) : p.Value);
        }
    }

    public static class UpdateRenamedDataContainerReferencesHelper
    {
        /// <summary>
        /// Renames the saved container references named by container type, then entity type, then
        /// property.
        /// </summary>
        public static void ApplyRenames(IContainerAndDirectoryRenaming renaming, Dictionary<string, Dictionary<string, Dictionary<string, PropertyType>>> containerTypes)
        {
            foreach (StoredContainer container in renaming.IncomingBaseDpStorage.Containers.Where(c => containerTypes.ContainsKey(c.Type)))
            {
                Dictionary<string, Dictionary<string, PropertyType>> entityTypes = containerTypes[container.Type];
                foreach (StoredDataObject dataObject in container.DataObjects.Where(o => entityTypes.ContainsKey(o.Type)))
                {
                    foreach (string property in entityTypes[dataObject.Type].Keys)
                    {
                        object name;
                        string newName;
                        if (dataObject.SpecValues.TryGetValue(property, out name) && name is string && renaming.OldContainerNameToNewContainerName.TryGetValue((string)name, out newName))
                        {
                            dataObject.SpecValues[property] = newName;
                        }
                    }
                }
            }
        }
    }

    internal sealed class ContainerAndDirectoryRenaming : IContainerAndDirectoryRenaming
    {
        public IDictionary<string, string> OldContainerNameToNewContainerName { get; set; }

        public ProjectStorage IncomingBaseDpStorage { get; set; }
    }
}

namespace Melmedex.Core.Addins
{
    public class AddinLoadContext
    {
        internal AddinLoadContext(CommandManager commandManager, MigrationManager migrationManager)
        {
            CommandManager = commandManager;
            MigrationManager = migrationManager;
        }

        public CommandManager CommandManager { get; }

        public MigrationManager MigrationManager { get; }
    }

    public class AddinUnloadContext
    {
        internal AddinUnloadContext(CommandManager commandManager)
        {
            CommandManager = commandManager;
        }

        public CommandManager CommandManager { get; }
    }

    public abstract class PersistableAddinBase
    {
        public abstract Version Version { get; }

        public abstract void Load(AddinLoadContext context);

        public abstract void Unload(AddinUnloadContext context);

        public abstract void Clear(PersistenceContext context, PersistenceScope scope);

        public abstract IDataContainer CreateContainer(string typeToCreate);

        public abstract PersistenceScope GetContainerPersistenceScope(string containerType);

        public abstract void OnContainerLoad(IDataContainer container, DataContainerReference reference, PersistenceContext context);

        public abstract IEnumerable<string> GetFilesToSkipForDesignPointDuplication(IQueryContext context, string sourceRootDirectory);

        public abstract IEnumerable<string> GetFilesToSkipForProjectArchive(IQueryContext context, FileCategory fileKind, string sourceRootDirectory);

        public abstract void Load(IStorageObjectReader storage, PersistenceContext context, PersistenceScope scope);

        public abstract void Save(IStorageObjectWriter storage, PersistenceContext context, PersistenceScope scope);
    }

    /// <summary>
    /// The host's part: a project on a folder, the add-ins loaded into it, and saving, reopening and
    /// importing that project.
    /// </summary>
    public sealed class Host
    {
        private readonly List<PersistableAddinBase> addins = new List<PersistableAddinBase>();
        private readonly Dictionary<string, Type> entityTypes = new Dictionary<string, Type> { { "File", typeof(FileEntity) } };

        public Host(string folder)
        {
            Folder = folder;
            Open();
        }

        public string Folder { get; }

        public CommandManager CommandManager { get; } = new CommandManager();

        public MigrationManager MigrationManager { get; } = new MigrationManager();

        public Project Project { get; private set; }

        public IFullContext Context
        {
            get { return CommandManager.RootContext; }
        }

        /// <summary> Makes the add-in's [DataEntity] classes known, then calls its Load. </summary>
        public void LoadAddin(PersistableAddinBase addin)
        {
            foreach (Type type in addin.GetType().Assembly.GetTypes())
            {
                DataEntityAttribute entity = type.GetCustomAttribute<DataEntityAttribute>();
                if (entity != null)
                {
                    entityTypes[entity.Name] = type;
                    if (entity.DeprecatedAlias != null)
                    {
                        entityTypes[entity.DeprecatedAlias] = type;
                    }
                }
            }
            addins.Add(addin);
            addin.Load(new AddinLoadContext(CommandManager, MigrationManager));
        }

        public void UnloadAddin(PersistableAddinBase addin)
        {
            addin.Unload(new AddinUnloadContext(CommandManager));
            addins.Remove(addin);
        }

        /// <summary>
        /// A type "AddinClass:Name" of a loaded add-in is made by that add-in and handed to its
        /// OnContainerLoad; a container of any other type is made as it is.
        /// </summary>
        public DataObjectContainer CreateContainer(string type, string name)
        {
            return CreateContainer(type, name, name);
        }

        public ProjectStorage Save()
        {
            ProjectStorage storage = new ProjectStorage();
            foreach (PersistableAddinBase addin in addins)
            {
                addin.Save(storage, new PersistenceContext(Project), PersistenceScope.Project);
            }
            foreach (DataObjectContainer container in Project.Containers)
            {
                StoredContainer stored = new StoredContainer { Type = container.Type, Name = container.ContainerReference.Name, BaseName = container.ContainerReference.BaseName };
                stored.DataObjects.AddRange(container.GetAllDataObjects().Select(Store));
                storage.Containers.Add(stored);
            }
            // Last, as saving a data object may register files.
            storage.Files.AddRange(Project.Files.GetAllDataObjects().Select(Store));
            return storage;
        }

        /// <summary> Opens the saved project into a fresh project on the same folder. </summary>
        public void Reopen(ProjectStorage storage)
        {
            Open();
            foreach (PersistableAddinBase addin in addins)
            {
                addin.Load(storage, new PersistenceContext(Project), PersistenceScope.Project);
            }
            Load(storage, new Dictionary<string, string>());
        }

        /// <summary>
        /// Loads a saved project into this one. Incoming containers whose names are taken get new
        /// names, and the registered renaming handlers update the incoming storage first.
        /// </summary>
        public void Import(ProjectStorage incoming)
        {
            Dictionary<string, string> renames = new Dictionary<string, string>();
            foreach (StoredContainer container in incoming.Containers.Where(c => Project.FindContainer(c.Name) != null))
            {
                string newName;
                int number = 1;
                do
                {
                    newName = container.Name + " " + number++;
                }
                while (Project.FindContainer(newName) != null || incoming.Containers.Any(c => c.Name == newName) || renames.ContainsValue(newName));
                renames[container.Name] = newName;
            }
            ContainerAndDirectoryRenaming renaming = new ContainerAndDirectoryRenaming { OldContainerNameToNewContainerName = renames, IncomingBaseDpStorage = incoming };
            foreach (IHandleContainerAndDirectoryRenaming handler in Factory<IHandleContainerAndDirectoryRenaming>.CreateAll())
            {
                handler.GetNamesToHandle(new GetNamesToHandleArgs());
                handler.HandleRenaming(renaming);
            }
            Load(incoming, renames);
        }

        private void Open()
        {
            Project = new Project(Folder);
            CommandManager.RootContext = new ProjectContext(Project, CommandManager);
            CurrentContext.AsCommandContext = CommandManager.RootContext;
        }

        private DataObjectContainer CreateContainer(string type, string name, string baseName)
        {
            PersistableAddinBase addin = addins.FirstOrDefault(a => type.StartsWith(a.GetType().FullName + ":"));
            DataObjectContainer container = addin == null ? new DataObjectContainer(type) : (DataObjectContainer)addin.CreateContainer(type);
            DataContainerReference reference = Project.AddContainer(container, name, baseName);
            if (addin != null)
            {
                addin.OnContainerLoad(container, reference, new PersistenceContext(Project));
            }
            return container;
        }

        private StoredDataObject Store(DataObject dataObject)
        {
            Dictionary<string, object> customData = new Dictionary<string, object>();
            dataObject.AugmentPersistedData(customData, Context);
            StoredDataObject stored = new StoredDataObject { Type = dataObject.Reference.Type, Name = dataObject.Name, PersistentId = dataObject.PersistentId, CustomData = customData };
            foreach (FieldInfo field in EntityTypes.SpecFields(dataObject.GetType()).Where(f => f.GetCustomAttribute<SpecAttribute>().IsPersistent))
            {
                object value = field.GetValue(dataObject);
                DataReference reference = value as DataReference;
                DataContainerReference container = value as DataContainerReference;
                stored.SpecValues[field.Name] = reference != null ? Project.GetPersistentId(reference) : container != null ? container.Name : value;
            }
            return stored;
        }

        /// <summary>
        /// Files first, then containers, then every data object and its spec values, and only then
        /// each object's own saved data, so that objects find those of other containers.
        /// </summary>
        private void Load(ProjectStorage storage, IDictionary<string, string> renames)
        {
            List<KeyValuePair<DataObject, StoredDataObject>> loaded = storage.Files.Select(f => Create(f, Project.Files)).ToList();
            foreach (StoredContainer stored in storage.Containers)
            {
                string name;
                DataObjectContainer container = CreateContainer(stored.Type, renames.TryGetValue(stored.Name, out name) ? name : stored.Name, stored.BaseName);
                loaded.AddRange(stored.DataObjects.Select(o => Create(o, container)));
            }
            foreach (KeyValuePair<DataObject, StoredDataObject> pair in loaded)
            {
                foreach (KeyValuePair<string, object> spec in pair.Value.SpecValues)
                {
                    FieldInfo field = pair.Key.GetType().GetField(spec.Key);
                    PersistentDataId id = spec.Value as PersistentDataId;
                    object value = id != null ? Project.GetPersistedDataReference(id) : field.FieldType == typeof(DataContainerReference) && spec.Value != null ? Project.FindContainer((string)spec.Value) : spec.Value;
                    field.SetValue(pair.Key, value);
                }
            }
            foreach (KeyValuePair<DataObject, StoredDataObject> pair in loaded)
            {
                pair.Key.ProcessAugmentedPersistedData(new Melmedex.Utilities.Collections.ReadOnlyDictionary<string, object>(pair.Value.CustomData), Context);
            }
        }

        private KeyValuePair<DataObject, StoredDataObject> Create(StoredDataObject stored, DataObjectContainer container)
        {
            DataObject dataObject = (DataObject)Activator.CreateInstance(entityTypes[stored.Type], stored.Name, container);
            dataObject.PersistentId = stored.PersistentId;
            return new KeyValuePair<DataObject, StoredDataObject>(dataObject, stored);
        }
    }
}

// Namespaces that the add-in imports without calling a type of them.
namespace Melmedex.Core.Util
{
    internal static class Anchor
    {
    }
}

namespace Melmedex.Core.StudyScopedModel
{
    internal static class Anchor
    {
    }
}

namespace Melmedex.Core.SystemDatabase
{
    internal static class Anchor
    {
    }
}

namespace Melmedex.Core.SystemDatabase.DatabaseOperationResults
{
    internal static class Anchor
    {
    }
}

namespace Melmedex.Core.DataModel.LightModel
{
    internal static class Anchor
    {
    }
}

namespace Melmedex.Core.Exceptions
{
    internal static class Anchor
    {
    }
}

namespace Melmedex.Core.Fabric.Data
{
    internal static class Anchor
    {
    }
}

namespace Melmedex.Utilities.Logging
{
    internal static class Anchor
    {
    }
}

namespace Melmedex.Addins.Infrastructure
{
    internal static class Anchor
    {
    }
}
