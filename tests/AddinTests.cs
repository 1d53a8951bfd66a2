/*
 * xUnit tests of the AUTODYN add-in running against the in-memory host. They check what loading
 * registers (migration handlers, an import handler and commands) and that unloading removes the
 * commands. They check that every command-invoke overload stores a new callback context. They
 * cover which container types the add-in makes and their persistence scopes, and reading
 * properties, bindings and upstream connections through the project. They check values written
 * through the entity writers and static setters, and that each reader refuses a reference of
 * another entity type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.AUTODYN.DataModel;
using Melmedex.Core;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.FileManagement.Commands;
using Melmedex.Core.Persistence;
using Melmedex.Core.Persistence.Migration;
using Melmedex.Core.Persistence.ProjectImport;
using Melmedex.Core.ProgressMonitoring;
using Xunit;

namespace Melmedex.AUTODYN.DataModel.Tests
{
    public class AddinTests
    {
        [Fact]
        public void LoadRegistersCommandsMigrationsAndImportHandler_UnloadRemovesTheCommands()
        {
            // Addin.CommandContext is static and outlives a test, so it is cleared first; the
            // assertions below then only pass on a value stored during this test.
            Addin.CommandContext = null;
            using (TestProject project = new TestProject())
            {
                // Exactly two handlers, in order: the setup entity rename first, then the results
                // entity rename.
                List<MigrationHandlerForEntityTypeRename> handlers = project.Host.MigrationManager.Handlers.ToList();
                Assert.Equal(2, handlers.Count);
                AssertMigration(handlers[0], "Melmedex.AUTODYN.DataModel.Addin:SolutionEntityMigration", "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Solution", "AUTODYN_Solution", "AutodynSetup");
                AssertMigration(handlers[1], "Melmedex.AUTODYN.DataModel.Addin:ResultsEntityMigration", "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Results", "AUTODYN_Results", "AutodynAnalysis");
                // The stored context belongs to the host's project but is a separate object from
                // the host's root context.
                Assert.Same(project.Host.Project, Addin.CommandContext.Project);
                Assert.NotSame(project.Host.Context, Addin.CommandContext);
                // Factory keeps its registered types in a static list for the whole process, so
                // this checks for the presence of the handler type rather than a count.
                Assert.Contains(Factory<IHandleContainerAndDirectoryRenaming>.CreateAll(), h => h is UpdateRenamedDataContainerReferenceForProjectImport);
                // While the add-in is loaded the invocation succeeds; the same call after the
                // unload must throw.
                InitializeAddinInvoker.InvokeAndWait(project.Host.Context);

                project.Host.UnloadAddin(project.Addin);

                // The InvalidOperationException shows that unloading took the command back out of
                // the host's CommandManager.
                Assert.Throws<InvalidOperationException>(() => InitializeAddinInvoker.InvokeAndWait(project.Host.Context));
            }
        }

        /// <summary>
        /// Both handlers carry the same scope and the same target model and framework versions;
        /// only the names differ.
        /// </summary>
        private static void AssertMigration(MigrationHandlerForEntityTypeRename handler, string type, string oldEntityType, string newEntityType, string newModelName)
        {
            Assert.Equal(type, handler.Type);
            Assert.Equal(PersistenceScope.Project, handler.Scope);
            Assert.Equal(new[] { oldEntityType }, handler.OldEntityTypes);
            Assert.Equal(newEntityType, handler.NewEntityType);
            Assert.Equal(newModelName, handler.NewModelName);
            Assert.Equal(new Version("2.1.0.0"), handler.TargetPersistableModelVersion);
            Assert.Equal(new Version("12.1.103.0"), handler.TargetFrameworkVersion);
        }

        [Fact]
        public void EveryInvokeOverloadStoresAFreshCallbackContext_AndLeavesTheConfigurationAlone()
        {
            using (TestProject project = new TestProject())
            {
                IFullContext root = project.Host.Context;
                // One configuration object is shared by the four overloads that take one, so its
                // flag is checked once at the end.
                InvokeConfiguration configuration = new InvokeConfiguration();
                IProgressMonitor monitor = new Monitor();
                // Twelve calls cover InitialiseAddinCommand with the root context alone, with a
                // monitor, or with a configuration, and with no context, alone or with a
                // configuration, each as Async and AndWait. InitializeAddinInvoker with the root
                // context is covered both ways. The Async calls are waited on, so the context is
                // stored before it is checked.
                Action[] invocations =
                {
                    () => InitialiseAddinCommand.InvokeAsync(root).Wait(),
                    () => InitialiseAddinCommand.InvokeAndWait(root),
                    () => InitialiseAddinCommand.InvokeAsync(root, monitor).Wait(),
                    () => InitialiseAddinCommand.InvokeAndWait(root, monitor),
                    () => InitialiseAddinCommand.InvokeAsync(root, configuration).Wait(),
                    () => InitialiseAddinCommand.InvokeAndWait(root, configuration),
                    () => InitialiseAddinCommand.InvokeAsync().Wait(),
                    () => InitialiseAddinCommand.InvokeAndWait(),
                    () => InitialiseAddinCommand.InvokeAsync(configuration).Wait(),
                    () => InitialiseAddinCommand.InvokeAndWait(configuration),
                    () => InitializeAddinInvoker.InvokeAsync(root).Wait(),
                    () => InitializeAddinInvoker.InvokeAndWait(root),
                };
                List<IFullContext> contexts = new List<IFullContext>();
                foreach (Action invoke in invocations)
                {
                    // Reset before each call, so each assertion sees only the context stored by
                    // that call.
                    Addin.CommandContext = null;
                    invoke();
                    Assert.Same(project.Host.Project, Addin.CommandContext.Project);
                    contexts.Add(Addin.CommandContext);
                }
                // Twelve distinct objects mean no call reused a context stored by another call.
                Assert.Equal(invocations.Length, contexts.Distinct().Count());
                Assert.DoesNotContain(root, contexts);
                // The flag stays false even after the AndWait overloads that received this
                // configuration, so those overloads do not set it on the caller's object.
                Assert.False(configuration.WillBeWaitedFor);
            }
        }

        /// <summary>
        /// An empty monitor, needed only to select the overloads that take one.
        /// </summary>
        private sealed class Monitor : IProgressMonitor
        {
        }

        [Fact]
        public void KnownTypesGiveContainers_UnknownThrows_SetupIsFoundAfterTheReKey()
        {
            Addin addin = new Addin();
            // Asking for szSolutionString2 yields a container whose type is szSolutionString. The
            // other three types come back unchanged.
            Assert.Equal(AUTODYNStringConstants.szSolutionString, ((DataObjectContainer)addin.CreateContainer(AUTODYNStringConstants.szSolutionString2)).Type);
            foreach (string type in new[] { AUTODYNStringConstants.szSolutionString, AUTODYNStringConstants.szRemapString, AUTODYNStringConstants.szResultsString })
            {
                Assert.Equal(type, ((DataObjectContainer)addin.CreateContainer(type)).Type);
            }
            // Assert.Throws matches the exact type, so this requires a plain Exception, and the
            // message is "Unknown Type " followed by the requested type.
            Assert.Equal("Unknown Type Other:Type", Assert.Throws<Exception>(() => addin.CreateContainer("Other:Type")).Message);
            Assert.Equal(PersistenceScope.Project, addin.GetContainerPersistenceScope(AUTODYNStringConstants.szSolutionString));
            Assert.Equal(PersistenceScope.Project, addin.GetContainerPersistenceScope(AUTODYNStringConstants.szResultsString));
            // The remap type is the only one of the three that is persisted globally.
            Assert.Equal(PersistenceScope.Global, addin.GetContainerPersistenceScope(AUTODYNStringConstants.szRemapString));

            using (TestProject project = new TestProject())
            {
                DataObjectContainer setup = project.AddSetup("SYS");
                // The solution object is found from the container reference alone, which the name
                // of this test ties to the re-keying the add-in does when the container loads.
                Assert.Same(setup.GetAllDataObjects().Single(), Addin.GetSolutionDataObjectFromContainerRef(project.Host.Project, setup.ContainerReference));
                // A container of another system is not re-keyed by the add-in.
                DataObjectContainer mesh = project.Host.CreateContainer(TestProject.MeshType, "Mesh");
                Assert.Null(Addin.GetSolutionDataObjectFromContainerRef(project.Host.Project, mesh.ContainerReference));
            }
        }

        [Fact]
        public void PropertiesBindingsAndConnectionsAreReadThroughTheProject()
        {
            using (TestProject project = new TestProject())
            {
                UpstreamConnectionsObject connections = project.AddConnectedSetup("Mesh", "Mesh");
                IFullContext context = project.Host.Context;
                DataContainerReference sys = project.Container("SYS");
                DataReference setup = project.Reference(sys, "AutodynSetup");
                // The value is set on the object directly and then read back by property name
                // through the context.
                project.Setup("SYS").FileName = "model.ad";

                Assert.Equal("model.ad", Addin.GetProperty(context, setup, "FileName"));
                // Not a [Spec] member: read through reflection.
                Assert.Same(connections.Container, Addin.GetProperty(context, setup, "Container"));
                // TryBind returns null rather than throwing when the object does not implement the
                // requested type.
                Assert.Same(project.Setup("SYS"), Addin.TryBind<AUTODYNSolutionDataObject, IQueryContext>(context, setup));
                Assert.Null(Addin.TryBind<UpstreamConnectionsObject, IQueryContext>(context, setup));
                // The full-context and query-context overloads must return the very same
                // connections object.
                Assert.Same(connections, Addin.GetUpstreamConnections(context, sys));
                Assert.Same(connections, Addin.GetUpstreamConnections((IQueryContext)context, sys));
                // The lookup also works in reverse, from the connections object's container back
                // to its setup.
                Assert.Same(project.Setup("SYS"), Addin.GetSolutionDataObjectFromContainer(connections.Container));
            }
        }

        [Fact]
        public void GetPropertyAndGetUpstreamConnectionsThrowOnWhatTheyCannotRead()
        {
            using (TestProject project = new TestProject())
            {
                DataContainerReference sys = project.AddSetup("SYS").ContainerReference;
                IFullContext context = project.Host.Context;
                // An empty property name and a null reference both fail with
                // ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => Addin.GetProperty(context, project.Reference(sys, "AutodynSetup"), ""));
                Assert.Throws<ArgumentNullException>(() => Addin.GetProperty(context, null, "FileName"));
                // This setup has no upstream connections object, so both overloads throw a plain
                // Exception, again matched exactly.
                Assert.Throws<Exception>(() => Addin.GetUpstreamConnections(context, sys));
                Assert.Throws<Exception>(() => Addin.GetUpstreamConnections((IQueryContext)context, sys));
            }
        }

        [Fact]
        public void ValuesSetThroughTheWritersAreOnTheObjectsAndReadBack()
        {
            using (TestProject project = new TestProject())
            {
                Project model = project.Host.Project;
                DataObjectContainer sys = project.AddSetup("SYS");
                AutodynRep rep = new AutodynRep("CAERep", sys);
                // The results live in their own container, "SYS 1", next to "SYS".
                AUTODYNResultsDataObject results = new AUTODYNResultsDataObject("Results", project.Host.CreateContainer(AUTODYNStringConstants.szResultsString, "SYS 1"));
                new UpstreamConnectionsObject("Connections", sys);
                DataReference setupReference = project.Reference(sys.ContainerReference, "AutodynSetup");
                DataReference repReference = project.Reference(sys.ContainerReference, "CAERep");
                DataReference resultsReference = project.Reference(results.Container.ContainerReference, "AutodynAnalysis");
                // Registering only records the path, so "mesh.bin" need not exist.
                DataReference file = RegisterFileCommand.InvokeAndWait(project.Host.Context, "mesh.bin");

                // Values go in two ways: instance properties of a writer, and static setters on
                // the reader classes.
                AUTODYNSolutionDataObjectEntityWriter writer = new AUTODYNSolutionDataObjectEntityWriter(setupReference, model);
                writer.FileName = "a.ad";
                writer.simulationMeshContainer = sys.ContainerReference;
                AUTODYNSolutionDataObjectEntityReader.SetdProgress(setupReference, 0.25, model);
                AUTODYNResultsDataObjectEntityReader.SetbDuplicating(resultsReference, true, model);
                CAERepEntityReader.SetMeshFileReference(repReference, file, model);

                // Each value is checked twice: as the field on the object itself, and as the value
                // read back through the reader getters or the writer.
                AUTODYNSolutionDataObject setup = project.Setup("SYS");
                Assert.Equal("a.ad", setup.FileName);
                Assert.Same(sys.ContainerReference, setup.simulationMeshContainer);
                Assert.Equal(0.25, setup.dProgress);
                Assert.True(results.bDuplicating);
                Assert.Same(file, rep.MeshFileReference);
                Assert.Equal("a.ad", AUTODYNSolutionDataObjectEntityReader.GetFileName(setupReference, model));
                Assert.Same(sys.ContainerReference, writer.simulationMeshContainer);
                Assert.Equal(0.25, AUTODYNSolutionDataObjectEntityReader.GetdProgress(setupReference, model));
                Assert.True(AUTODYNResultsDataObjectEntityReader.GetbDuplicating(resultsReference, model));
                Assert.Same(file, CAERepEntityReader.GetMeshFileReference(repReference, model));
                // No assertion follows; the test only requires that the writer accepts a reference
                // to the connections object without throwing.
                new UpstreamConnectionsObjectEntityWriter(project.Reference(sys.ContainerReference, DataEntityInternal.UpstreamConnectionsObject), model);
            }
        }

        [Fact]
        public void ReadersRefuseAReferenceOfAnotherEntityType()
        {
            using (TestProject project = new TestProject())
            {
                Project model = project.Host.Project;
                DataReference setup = project.Reference(project.AddSetup("SYS").ContainerReference, "AutodynSetup");
                DataReference results = project.Reference(new AUTODYNResultsDataObject("Results", project.Host.CreateContainer(AUTODYNStringConstants.szResultsString, "SYS 1")).Container.ContainerReference, "AutodynAnalysis");
                // Each reader throws ArgumentException when given a reference of another entity
                // type. The setup reference serves as the wrong type for three of the four
                // readers.
                Assert.Throws<ArgumentException>(() => new AUTODYNSolutionDataObjectEntityReader(results, model));
                Assert.Throws<ArgumentException>(() => new AUTODYNResultsDataObjectEntityReader(setup, model));
                Assert.Throws<ArgumentException>(() => new CAERepEntityReader(setup, model));
                Assert.Throws<ArgumentException>(() => new UpstreamConnectionsObjectEntityReader(setup, model));
            }
        }
    }
}
