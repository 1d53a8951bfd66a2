// Stand-in for the host framework (not the host itself): the data model of a project, held in
// memory. Only the types and members that the add-in calls, plus what the host's part needs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataSpecs;

namespace Melmedex.Core.DataModel
{
    public interface IDataContainer
    {
    }

    /// <summary>
    /// One instance per container of a project, so it serves as a dictionary key by identity.
    /// </summary>
    public sealed class DataContainerReference
    {
        internal DataContainerReference(string name, string baseName)
        {
            Name = name;
            BaseName = baseName;
        }

        public string Name { get; }

        /// <summary> The name the container was first created under, kept when an import renames it. </summary>
        public string BaseName { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public sealed class DataIdentifier
    {
        internal DataIdentifier(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary> Reference to one data object; Type is the entity name of its class. </summary>
    public sealed class DataReference
    {
        internal DataReference(DataObject target)
        {
            Target = target;
            Container = target.Container.ContainerReference;
            Type = EntityTypes.EntityName(target.GetType());
            DataIdentifier = new DataIdentifier(target.Name);
        }

        internal DataObject Target { get; }

        public DataContainerReference Container { get; }

        public string Type { get; }

        public DataIdentifier DataIdentifier { get; }

        public override string ToString()
        {
            return Container.Name + "/" + Type + "/" + DataIdentifier.Name;
        }
    }

    public sealed class PersistentDataId
    {
        private readonly string id;

        public PersistentDataId(string id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return id;
        }
    }

    internal static class EntityTypes
    {
        public static string EntityName(Type type)
        {
            DataEntityAttribute entity = type.GetCustomAttribute<DataEntityAttribute>();
            return entity == null ? type.Name : entity.Name;
        }

        /// <summary> The [Spec] fields of a class, persistent or not. </summary>
        public static IEnumerable<FieldInfo> SpecFields(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetCustomAttribute<SpecAttribute>() != null);
        }
    }
}

namespace Melmedex.Core.DataModel.DataObjects
{
    public class DataObjectContainer : IDataContainer
    {
        private readonly List<DataObject> dataObjects = new List<DataObject>();

        public DataObjectContainer(string type)
        {
            Type = type;
        }

        public string Type { get; }

        /// <summary> Set by the project when the container joins it. </summary>
        public DataContainerReference ContainerReference { get; internal set; }

        public IEnumerable<DataObject> GetAllDataObjects()
        {
            return dataObjects.ToList();
        }

        /// <summary>
        /// The stand-in runs every command on the caller's thread and takes no write locks, so a
        /// read lock has nothing to wait for.
        /// </summary>
        public IDisposable LockForReads()
        {
            return new ReadLock();
        }

        internal void Add(DataObject dataObject)
        {
            if (dataObjects.Any(o => o.Name == dataObject.Name))
            {
                throw new InvalidOperationException("The container already holds a data object named " + dataObject.Name);
            }
            dataObjects.Add(dataObject);
        }

        internal bool Remove(DataObject dataObject)
        {
            return dataObjects.Remove(dataObject);
        }

        internal bool Holds(DataObject dataObject)
        {
            return dataObjects.Contains(dataObject);
        }

        private sealed class ReadLock : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    public class DataObject
    {
        private DataReference reference;

        /// <summary> The flag is the host's own; the stand-in keeps no use for it. </summary>
        public DataObject(string name, DataObjectContainer container, bool flag)
            : this(name, container)
        {
        }

        public DataObject(string name, DataObjectContainer container)
        {
            Name = name;
            Container = container;
            PersistentId = Guid.NewGuid().ToString();
            container.Add(this);
        }

        internal string Name { get; }

        internal string PersistentId { get; set; }

        public DataObjectContainer Container { get; }

        internal DataReference Reference
        {
            get { return reference ?? (reference = new DataReference(this)); }
        }

        public virtual void AugmentPersistedData(IDictionary<string, object> dataPairs, IProtectedContext context)
        {
        }

        public virtual void ProcessAugmentedPersistedData(Melmedex.Utilities.Collections.ReadOnlyDictionary<string, object> dataPairs, IProtectedContext context)
        {
        }
    }
}

namespace Melmedex.Core.DataSpecs
{
    public enum SpecAccess
    {
        Full,
        ProduceOnce,
        ReadQuery
    }

    public enum SpecUsage
    {
        Output,
        Object
    }

    public enum ExposureLevel
    {
        ReadOnly,
        Read,
        Everywhere
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DataEntityAttribute : Attribute
    {
        public DataEntityAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary> A former entity name that saved projects may still carry. </summary>
        public string DeprecatedAlias { get; set; }

        public string JournalVariableName { get; set; }

        public ExposureLevel Exposure { get; set; }

        public SpecUsage Usage { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpecAttribute : Attribute
    {
        public SpecAccess Access { get; set; }

        public SpecUsage Usage { get; set; }

        public ExposureLevel Exposure { get; set; }

        public string Group { get; set; }

        public string Label { get; set; }

        public object Default { get; set; }

        public bool IsMultiSelect { get; set; }

        public string[] Options { get; set; }

        public string[] OptionLabels { get; set; }

        public string Context { get; set; }

        /// <summary> Whether the host saves the member with the project. </summary>
        public bool IsPersistent { get; set; } = true;

        public bool IsParameterizable { get; set; }
    }

    public sealed class TypeSpec
    {
        internal TypeSpec(Type systemType, string abstractTypeString)
        {
            SystemType = systemType;
            AbstractTypeString = abstractTypeString;
        }

        public Type SystemType { get; }

        public string AbstractTypeString { get; }

        /// <summary> True for a [Spec] member of the entity class. </summary>
        public bool HasMember(string name)
        {
            return Melmedex.Core.DataModel.EntityTypes.SpecFields(SystemType).Any(f => f.Name == name);
        }
    }
}

namespace Melmedex.Utilities
{
    public static class ListOperations
    {
        public static List<T> Create<T>(params T[] items)
        {
            return new List<T>(items);
        }
    }
}

namespace Melmedex.Utilities.Collections
{
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
    }
}
