/*
 * Registers the add-in's commands, migration handlers and project-import rename handler on load,
 * and unregisters the commands on unload. It also answers the persistence framework: it creates
 * the solution, remap and results containers, chooses their persistence scope, re-keys containers
 * as they load, and lists files to leave out of design-point duplication and output archiving.
 * Static helpers used elsewhere bind data references to interfaces under a container read lock,
 * read properties through the type spec or by reflection, and find the upstream-connections object
 * or the solution data object inside a container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Core.Addins;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Utilities;
using System.IO;
using Melmedex.Core.Persistence;
using Melmedex.Core.FileManagement;
using Melmedex.Core.DataModel;
using Melmedex.Core.StudyScopedModel;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.ProjectSchematic;
using Melmedex.Core.Commands;
using Melmedex.Core;
using Melmedex.Core.Persistence.Migration;
using Melmedex.Addins.Infrastructure.StaticHelpers;
using System.Reflection;
using Melmedex.Core.DataSpecs;
using Melmedex.Addins.Infrastructure;
using Melmedex.Core.Persistence.ProjectImport;
// !!Do not remove!! Pulls in framework evaluations which are used at runtime
// for serialization and deserialization, but cannot be inferred during build
// time by the assembly reference.
using Melmedex.Core.Util;

namespace Melmedex.AUTODYN.DataModel
{
    /// <summary>
    ///  Implementation of the AddinBase class for the Addin.
    /// </summary>
    public class Addin : PersistableAddinBase
    {
        /// <summary>
        /// Static, so it is one value shared by every user of the add-in class rather than held per
        /// instance.
        /// </summary>
        internal static IFullContext CommandContext { get; set; }

        public void SetupContainers()
        {
            DataObjectContainer caeRepContainer = new DataObjectContainer("CAERep");
        } // SetupContainers

        /// <summary>
        ///  This method is invoked when the Addin and its associated commands
        ///  are registered.
        /// </summary>
        /// <param name="context">The context for the addin.</param>
        public override void Load(AddinLoadContext context)
        {
            SetupContainers();
            // Commands from this assembly are registered before the initialise command is invoked,
            // since that command is run through the same command manager's root context.
            context.CommandManager.RegisterAllFromExecutingAssembly();
            RegisterMigrationHandlers(context);
            // Blocks until initialisation has finished, so the add-in is ready by the time Load
            // returns.
            InitialiseAddinCommand.InvokeAndWait(context.CommandManager.RootContext);

            // Register handler to update data model objects, etc, when containers are renamed due to project import
            Factory<IHandleContainerAndDirectoryRenaming>.RegisterType(typeof(UpdateRenamedDataContainerReferenceForProjectImport));
        }
        public void RegisterMigrationHandlers(AddinLoadContext context)
        {
            // Register 14.5 to 15.0 AECC migration handler for Autodyn Setup
            string strType = "Melmedex.AUTODYN.DataModel.Addin:SolutionEntityMigration";
            string strNewEntityType = "AUTODYN_Solution";
            string strNewModelName = "AutodynSetup";
            string strOldEntityType = "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Solution";
            // One-element list: this handler accepts only the single old type string.
            IEnumerable<string> copyOldModelTypesList = Melmedex.Utilities.ListOperations.Create<string>(strOldEntityType);
            MigrationHandlerForEntityTypeRename solverEntityMigrationHandler = new MigrationHandlerForEntityTypeRename(
                strType,
                PersistenceScope.Project,
                copyOldModelTypesList,
                strNewEntityType,
                strNewModelName);
            solverEntityMigrationHandler.TargetPersistableModelVersion = new Version("2.1.0.0");
            solverEntityMigrationHandler.TargetFrameworkVersion = new Version("12.1.103.0");
            // The handler for the setup side is registered here, and the results handler below
            // follows the same pattern.
            context.MigrationManager.RegisterMigrationHandler(solverEntityMigrationHandler);


            // Register 14.5 to 15.0 AECC migration handler for Autodyn results
            string strType2 = "Melmedex.AUTODYN.DataModel.Addin:ResultsEntityMigration";
            // Same rename as above for the results entity, which becomes the analysis model.
            string strNewEntityType2 = "AUTODYN_Results";
            string strNewModelName2 = "AutodynAnalysis";
            string strOldEntityType2 = "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Results";
            IEnumerable<string> copyOldModelTypesList2 = Melmedex.Utilities.ListOperations.Create<string>(strOldEntityType2);
            MigrationHandlerForEntityTypeRename resultsEntityMigrationHandler = new MigrationHandlerForEntityTypeRename(
                strType2,
                PersistenceScope.Project,
                copyOldModelTypesList2,
                strNewEntityType2,
                strNewModelName2);
            resultsEntityMigrationHandler.TargetPersistableModelVersion = new Version("2.1.0.0");
            resultsEntityMigrationHandler.TargetFrameworkVersion = new Version("12.1.103.0");
            context.MigrationManager.RegisterMigrationHandler(resultsEntityMigrationHandler);
        }

        
        /// <summary>
        /// Unlike CreateContainer, this accepts any type string without checking it.
        /// </summary>
        public static DataObjectContainer CreateDataContainer(string type)
        {
            return new DataObjectContainer(type);
        }

        /// <summary>
        ///  This method is invoked when the Addin is unloaded. Each command will
        ///  automatically be unregistered, and all DefinedObject modules will
        ///  be removed from the CommandManager.
        /// </summary>
        /// <param name="context">The context for the addin.</param>
        public override void Unload(AddinUnloadContext context)
        {
            // Mirrors RegisterAllFromExecutingAssembly in Load.
            context.CommandManager.UnregisterAllFromExecutingAssembly();
        }

        /// <summary>
        /// Returns the bound interface only when the project reports that the reference implements
        /// it, and null otherwise. Any exception from locking, checking or binding also yields
        /// null, so a caller gets the same result for "not implemented" and for a failure.
        /// GetProperty calls this with object as the interface type.
        /// </summary>
        public static InterfaceType TryBind<InterfaceType, ContextType>(ContextType context, DataReference dr)
            where InterfaceType : class
            where ContextType : IExecutionContext, IReadLockContainer
        {
            try
            {
                InterfaceType retVal = null;
                // The read lock on the reference's container covers only the check and the bind,
                // and it is released before the result is returned.
                using (context.ContainerReadLock(dr.Container))
                {
                    if (context.Project.Implements<InterfaceType>(dr))
                    {
                        retVal = context.Project.Bind<InterfaceType>(dr);
                    }
                }
                return retVal;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves a property in two stages. Members declared on the reference's type spec are
        /// read through DataModelHelper. Any other name is read by reflection on the bound
        /// instance, using the spec's system type or a type resolved from its abstract type string.
        /// It throws when the reference is null, the name is empty, or no type spec or type can be
        /// found.
        /// </summary>
        public static object GetProperty(IQueryContext context, DataReference reference, string property)
        {
            if (reference == null)
                throw new ArgumentNullException("The Reference on which we want to extract the \"" + property + "\" is null");

            if (property == "")
                throw new ArgumentNullException("The Property must not be empty");

            TypeSpec propertyTypeSpec = null;
            // The type spec is fetched under the container's read lock, and the lock is released
            // before the property value is read.
            using (context.ContainerReadLock(reference.Container))
            {
                propertyTypeSpec = context.Project.GetTypeSpec(reference);
            }

            if (propertyTypeSpec == null)
                throw new Exception("Cannot find TypeSpec for: " + reference.DataIdentifier.Name);

            // first by type spec with handling by: DataModelHelper.GetProperty
            // -------------------------------------------------------------
            if (propertyTypeSpec.HasMember(property))
            {
                // This path is taken first whenever the spec declares the member, so reflection is
                // used only for names the spec does not know.
                return DataModelHelper.GetProperty<object>(context, reference, property);
            }

            // second by invoke member with prefetched instance, performer per command
            // --------------------------------------------------------------------
            var instance = Addin.TryBind<object, IQueryContext>(context, reference);
            // If the spec carries no system type, the abstract type string is appended to a fixed
            // namespace and resolved with Type.GetType. Without an assembly-qualified name, that
            // call searches only the calling assembly and the core library.
            var systemType = propertyTypeSpec.SystemType; // try to evaluate on typespec
            if (propertyTypeSpec.SystemType == null)      // else from assembly string
            {
                systemType = Type.GetType("Melmedex.FEModeler.Core.DataModel." + propertyTypeSpec.AbstractTypeString);
                if (systemType == null)
                {
                    throw new Exception("Type not found for " + propertyTypeSpec.AbstractTypeString);
                }
            }
            // Reads the member by name through reflection, as either a property getter or a field.
            // The empty argument array means no index is passed.
            return systemType.InvokeMember(property, BindingFlags.GetProperty | BindingFlags.GetField, null, instance, new object[] { });
        }

        /// <summary>
        /// Collects the container's references under its lock, then takes the first one whose type
        /// string equals the DataEntity name on UpstreamConnectionsObject. It binds that reference,
        /// or throws if it does not implement the class, and it also throws when no reference
        /// matches.
        /// </summary>
        public static UpstreamConnectionsObject GetUpstreamConnections(IProtectedContext context, DataContainerReference femDataContainer)
        {
            IEnumerable<DataReference> dataReferences = null;
            using (context.ContainerReadLock(femDataContainer))
            {
                dataReferences = context.Project.GetAllDataReferences(femDataContainer);
            }

            foreach (DataReference dataReference in dataReferences)
            {
                if (dataReference.Type == "MelvirenAUTODYNDataModelConnectionsUpstreamConnections")
                {
                    // Takes a second read lock, on the matched reference's own container, for the
                    // implement check and the bind.
                    using (context.ContainerReadLock(dataReference.Container))
                    {
                        if (context.Project.Implements<UpstreamConnectionsObject>(dataReference))
                        {
                            return context.Project.Bind<UpstreamConnectionsObject>(dataReference);
                        }
                        else
                        {
                            throw new Exception("The Upstream connections object does not implement the UpstreamConnectionsObject class");
                        }
                    }
                }
            }

            throw new Exception("We could not fin dthe UpstreamConnections data object in the container");
        }

        /// <summary>
        /// Same logic as the IProtectedContext overload for query contexts, so a change to one
        /// should be made to both.
        /// </summary>
        public static UpstreamConnectionsObject GetUpstreamConnections(IQueryContext context, DataContainerReference femDataContainer)
        {
            IEnumerable<DataReference> dataReferences = null;
            using (context.ContainerReadLock(femDataContainer))
            {
                dataReferences = context.Project.GetAllDataReferences(femDataContainer);
            }

            foreach (DataReference dataReference in dataReferences)
            {
                if (dataReference.Type == "MelvirenAUTODYNDataModelConnectionsUpstreamConnections")
                {
                    using (context.ContainerReadLock(dataReference.Container))
                    {
                        if (context.Project.Implements<UpstreamConnectionsObject>(dataReference))
                        {
                            return context.Project.Bind<UpstreamConnectionsObject>(dataReference);
                        }
                        else
                        {
                            throw new Exception("The Upstream connections object does not implement the UpstreamConnectionsObject class");
                        }
                    }
                }
            }

            throw new Exception("We could not fin dthe UpstreamConnections data object in the container");
        }

        public static AUTODYNSolutionDataObject GetSolutionDataObjectFromContainerRef(IReadDataModel project, DataContainerReference dataContainerRef)
        {
            // Uses the same key string that OnContainerLoad gives to ReKeyContainer, so the two
            // must stay in step. Returns null when the object found is not a DataObjectContainer.
            var dataObjContainer = project.GetContainerObject(dataContainerRef, "AUTODYN internal string constant") as DataObjectContainer;
            if (dataObjContainer == null)
                return null;

            return GetSolutionDataObjectFromContainer(dataObjContainer);
        }

        /// <summary>
        /// Walks the container's data objects while holding its read lock and returns the first one
        /// of the solution type, or null if there is none or the container is empty.
        /// </summary>
        public static AUTODYNSolutionDataObject GetSolutionDataObjectFromContainer(DataObjectContainer dataObjContainer)
        {
            AUTODYNSolutionDataObject solutionDataObject = null;
            using (dataObjContainer.LockForReads())
            {
                foreach (DataObject dataObj in dataObjContainer.GetAllDataObjects())
                {
                    solutionDataObject = dataObj as AUTODYNSolutionDataObject;
                    if (solutionDataObject != null)
                        break;
                }
            }
            return solutionDataObject;
        }
    

        /// <summary>
        /// Nothing to clear, because the add-in keeps no state of its own at this level; Load and
        /// Save below are also empty.
        /// </summary>
        public override void Clear(PersistenceContext context, PersistenceScope scope)
        { }

        public override IDataContainer CreateContainer(string typeToCreate)
        {
            // These three type strings each produce a container of exactly the requested type.
            if (typeToCreate == "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Solution" || typeToCreate == "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Remap" || typeToCreate == "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Results")
                return new DataObjectContainer(typeToCreate);

            if(typeToCreate == "Melmedex.AUTODYN.DataModel.Addin:AutodynSetup")
                // Because of Named Inheritance, the container type is still AUTODYN_Solution
                return new DataObjectContainer("Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Solution");

            // Any other type string, including null, ends here with an exception.
            throw new Exception("Unknown Type "+typeToCreate);
        }

        /// <summary>
        /// Solution and results containers live in project scope; every other type, the remap
        /// container among them, gets Global.
        /// </summary>
        public override Melmedex.Core.Persistence.PersistenceScope GetContainerPersistenceScope(string containerType)
        {
            if (containerType == "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Solution")
                return PersistenceScope.Project;

            if (containerType == "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Results")
                return PersistenceScope.Project;

            return PersistenceScope.Global;
        }

        public override void OnContainerLoad(IDataContainer container, DataContainerReference reference, PersistenceContext context)
        {
            // Re-keys every loaded container with the key that
            // GetSolutionDataObjectFromContainerRef later passes to GetContainerObject.
            context.ReKeyContainer(reference, "AUTODYN internal string constant");
        }

        public override IEnumerable<string> GetFilesToSkipForDesignPointDuplication(IQueryContext context, string sourceRootDirectory)
        {
            return HandleGetFilesToSkip(context);
        }

        /// <summary>
        /// For every solution container, lists all files under its add-in directory, searched
        /// recursively, and returns each file whose name is not on a keep list. The keep list is
        /// the solution object's file name plus six fixed representation, mesh and material files.
        /// For example, a directory holding CAERep.xml, run.log and the solution file returns only
        /// run.log. Matching is on the bare file name and is case-sensitive.
        /// </summary>
        private static IEnumerable<string> HandleGetFilesToSkip(IQueryContext context)
        {
            // Reset to true for each file at the top of the inner loop, so one file's result never
            // carries over to the next.
            bool addFile = true;
            var dataCont = context.Project.GetContainersByType("Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Solution");
            List<string> filesToSkip = new List<string>();
            foreach (DataContainerReference cont in dataCont)
            {
                // When the container has no solution object, the null-conditional gives null,
                // Path.GetFileName(null) returns null, and that slot matches no file.
                var solutionDataObject = GetSolutionDataObjectFromContainerRef(context.Project, cont);
                // AUTODYN-3781
                string[] fileNames = { Path.GetFileName(solutionDataObject?.FileName), "CAERep.xml", "PartsMesh.bin", "AssemblyMesh.bin", "IndependentMesh.bin", "MatML.xml", "CAERepOutput.xml" }; 

                // The directory name is resolved per container through a query and then combined
                // with the fixed "ATD" add-in folder.
                string uniqueName = Melmedex.ProjectSchematic.Queries.GetUniqueSystemDirectoryNameForContainerQuery.InvokeAndWait(context, cont);
                string[] files = Directory.GetFiles(context.Project.FileManager.GetActiveAddinDirectoryPath(uniqueName, "ATD"), "*.*", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    addFile = true;
                    // Keeps scanning after a match; the outcome is the same because the flag is
                    // only ever cleared.
                    foreach (var fileName in fileNames)
                    {
                        if (Path.GetFileName(file) == fileName)
                        {
                            addFile = false;
                        }
                    }
                    if (addFile)
                        filesToSkip.Add(file);

                }
            }
            return filesToSkip;
        }

        public override IEnumerable<string> GetFilesToSkipForProjectArchive(IQueryContext context, FileCategory fileKind, string sourceRootDirectory)
        {
            // A bitwise test, so any file category that includes the Output flag, alone or
            // combined, skips the same files as design-point duplication; all other categories
            // skip nothing.
            if ((fileKind & FileCategory.Output) == FileCategory.Output)
            {
                return HandleGetFilesToSkip(context);
            }
            return new List<string>();
        }

        public override void Load(IStorageObjectReader storage, PersistenceContext context, PersistenceScope scope)
        { }

        public override void Save(IStorageObjectWriter storage, PersistenceContext context, PersistenceScope scope)
        { }

        public override Version Version
        {
            get { return new Version(17, 0, 0, 0); }
        }
    }
}
