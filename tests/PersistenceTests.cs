/*
 * Exercises how the AUTODYN add-in's data survives Host.Save and Host.Reopen, how an
 * UpstreamConnectionsObject adds, finds, marks and drops connections, and which project files the
 * add-in asks to skip. Round-trip tests set values on live objects and save to ProjectStorage,
 * sometimes editing that storage or the files on disk in between. They then reopen and read the
 * values back through entity readers or Addin.GetUpstreamConnections. Readers are built from
 * references looked up afresh after reopening, so Assert.Same checks that saved links are bound to
 * the reopened objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.AUTODYN.DataModel;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.FileManagement;
using Melmedex.Core.FileManagement.Commands;
using Melmedex.Core.Persistence;
using Melmedex.Core.Persistence.ProjectImport;
using Melmedex.ProjectSchematic;
using Melmedex.ProjectSchematic.Queries;
using Xunit;

namespace Melmedex.AUTODYN.DataModel.Tests
{
    public class PersistenceTests
    {
        [Fact]
        public void EveryValueOfASetupComesBackAfterSaveAndReopen()
        {
            using (TestProject project = new TestProject())
            {
                IFullContext context = project.Host.Context;
                project.AddConnectedSetup("Mesh", "Mesh");
                AUTODYNSolutionDataObject setup = project.Setup("SYS");
                // The model and CAERep files are written into the setup's ATD add-in folder, where
                // the reopened setup is expected to find them.
                string atd = project.Host.Project.FileManager.GetActiveAddinDirectoryPath("SYS", "ATD");
                File.WriteAllText(Path.Combine(atd, "model.ad"), "model");
                File.WriteAllText(Path.Combine(atd, "CAERep.xml"), "rep");
                setup.Directory = atd;
                setup.FileName = Path.Combine(atd, "model.ad");
                setup.FileReference = RegisterFileCommand.InvokeAndWait(context, setup.FileName);
                setup.CAERepReference = RegisterFileCommand.InvokeAndWait(context, Path.Combine(atd, "CAERep.xml"));
                setup.MaterialConditionsReference = project.Reference(project.Container("Mesh"), "CAERep");
                // Every field below gets a distinct value so that each one can be matched after
                // reopening.
                setup.iState = 3;
                setup._solutionState.State = (State)2;
                setup.strUserExecutable = "solver.exe";
                setup.dProgress = 0.5;
                setup.SystemName = "Blast";
                // Chained assignment sets all six flags to true, and bStartup and bFirstXFer are
                // set false, so the flags check can tell a restored false from a restored true.
                setup.bHasExposedMaterialConditions = setup.bLinked = setup.bForceUpdate = setup.bFileChanged = setup.bWasBatchRunner = setup.bDuplicating = true;
                setup.bStartup = setup.bFirstXFer = false;
                setup.bIsRunning = true;
                setup.iOpen = 2;

                ProjectStorage storage = project.Host.Save();
                // The stored AutodynSetup data must carry IsDirty as false at save time.
                Assert.Equal(false, storage.Containers.Single(c => c.Name == "SYS").DataObjects.Single(o => o.Type == "AutodynSetup").CustomData["IsDirty"]);
                project.Host.Reopen(storage);

                Project model = project.Host.Project;
                AUTODYNSolutionDataObjectEntityReader reader = new AUTODYNSolutionDataObjectEntityReader(project.Reference(project.Container("SYS"), "AutodynSetup"), model);
                // FileName is compared with the folder and a literal backslash, so this assertion
                // assumes a backslash path separator.
                Assert.Equal(atd + "\\model.ad", reader.FileName);
                Assert.Equal(atd, reader.Directory);
                Assert.Equal(Path.Combine(atd, "model.ad"), model.GetProperty(reader.FileReference, "Location"));
                Assert.Equal(Path.Combine(atd, "CAERep.xml"), model.GetProperty(reader.CAERepReference, "Location"));
                Assert.Same(project.Reference(project.Container("Mesh"), "CAERep"), reader.MaterialConditionsReference);
                // simulationMeshContainer, never assigned in this test, comes back as the reopened
                // Mesh container.
                Assert.Same(project.Container("Mesh"), reader.simulationMeshContainer);
                Assert.Equal(3, reader.iState);
                Assert.Equal((State)2, ((ComponentState)reader._solutionState).State);
                Assert.Equal("solver.exe", reader.strUserExecutable);
                Assert.Equal(0.5, reader.dProgress);
                Assert.Equal("Blast", reader.SystemName);
                Assert.Equal(setup.UniqueIdentifier, reader.UniqueIdentifier);
                // Six flags come back true, and bStartup and bFirstXFer come back false, exactly
                // as set before the save.
                Assert.Equal(new[] { true, true, true, true, true, true, false, false }, new[] { reader.bHasExposedMaterialConditions, reader.bLinked, reader.bForceUpdate, reader.bFileChanged, reader.bWasBatchRunner, reader.bDuplicating, reader.bStartup, reader.bFirstXFer });
                // Run-time state does not survive: bIsRunning was true and iOpen was 2 before the
                // save, yet the reopened setup is not dirty, is marked just opened, is not running
                // and has iOpen 0.
                Assert.False(reader.bIsDirty);
                Assert.True(reader.bJustOpened);
                Assert.False(reader.bIsRunning);
                Assert.Equal(0, reader.iOpen);
            }
        }

        [Fact]
        public void OnReopenAModelMovedToTheAtdFolderIsRegisteredThere_AndAReferenceToAMissingFileIsDropped()
        {
            using (TestProject project = new TestProject())
            {
                IFullContext context = project.Host.Context;
                // The container name returned by AddSetup is used to fetch the setup; this test
                // gives it file references only.
                AUTODYNSolutionDataObject setup = project.Setup(project.AddSetup("SYS").ContainerReference.Name);
                string old = Directory.CreateDirectory(Path.Combine(project.Folder, "old")).FullName;
                setup.FileName = Path.Combine(old, "model.ad");
                File.WriteAllText(setup.FileName, "model");
                File.WriteAllText(Path.Combine(old, "CAERep.xml"), "rep");
                setup.FileReference = RegisterFileCommand.InvokeAndWait(context, setup.FileName);
                setup.CAERepReference = RegisterFileCommand.InvokeAndWait(context, Path.Combine(old, "CAERep.xml"));
                // The save happens while both files are still in the old folder. Moving the model
                // and deleting CAERep.xml afterwards sets up what Reopen must cope with.
                ProjectStorage storage = project.Host.Save();
                string atd = project.Host.Project.FileManager.GetActiveAddinDirectoryPath("SYS", "ATD");
                File.Move(Path.Combine(old, "model.ad"), Path.Combine(atd, "model.ad"));
                File.Delete(Path.Combine(old, "CAERep.xml"));

                project.Host.Reopen(storage);

                AUTODYNSolutionDataObject reopened = project.Setup("SYS");
                // Reopen is expected to find model.ad under the ATD folder and point FileName,
                // Directory and the registered file's Location there. It clears the CAERep
                // reference, whose file no longer exists.
                Assert.Equal(atd + "\\model.ad", reopened.FileName);
                Assert.Equal(atd, reopened.Directory);
                Assert.Equal(reopened.FileName, project.Host.Project.GetProperty(reopened.FileReference, "Location"));
                Assert.Null(reopened.CAERepReference);
            }
        }

        [Fact]
        public void ResultsComeBackAfterSaveAndReopen()
        {
            using (TestProject project = new TestProject())
            {
                // A results object is created on a new container of the results type named "SYS
                // 1"; after reopening it is found again by the "AutodynAnalysis" entity type.
                AUTODYNResultsDataObject results = new AUTODYNResultsDataObject("Results", project.Host.CreateContainer(AUTODYNStringConstants.szResultsString, "SYS 1"));
                results.iState = 2;
                results._resultsState.State = (State)3;
                results.bDuplicating = true;
                ProjectStorage storage = project.Host.Save();
                // Only the add-in's own saved data brings these back.
                storage.Containers.Single().DataObjects.Single().SpecValues.Clear();

                project.Host.Reopen(storage);

                // iState 2, state 3 and bDuplicating true must come back even though the spec
                // values were cleared.
                AUTODYNResultsDataObjectEntityReader reader = new AUTODYNResultsDataObjectEntityReader(project.Reference(project.Container("SYS 1"), "AutodynAnalysis"), project.Host.Project);
                Assert.Equal(2, reader.iState);
                Assert.Equal((State)3, ((ComponentState)reader._resultsState).State);
                Assert.True(reader.bDuplicating);
            }
        }

        [Fact]
        public void TheMeshFileReferenceOfACAERepComesBack()
        {
            using (TestProject project = new TestProject())
            {
                // The rep is created under the "SYS" container with the name "CAERep". No file is
                // written at mesh.bin; only its path is registered.
                AutodynRep rep = new AutodynRep("CAERep", project.AddSetup("SYS"));
                string mesh = Path.Combine(project.Folder, "mesh.bin");
                rep.MeshFileReference = RegisterFileCommand.InvokeAndWait(project.Host.Context, mesh);

                project.Host.Reopen(project.Host.Save());

                DataReference reopened = project.Reference(project.Container("SYS"), "CAERep");
                // GetMeshFileReference reads the reference from the reopened entity, and its
                // Location must still be the registered path.
                Assert.Equal(mesh, project.Host.Project.GetProperty(CAERepEntityReader.GetMeshFileReference(reopened, project.Host.Project), "Location"));
            }
        }

        [Fact]
        public void ConnectionsAreAddedFoundRetrievedAndDroppedWhenObsolete()
        {
            using (TestProject project = new TestProject())
            {
                // AddConnectedSetup returns the setup's connections object, which already holds a
                // MechanicalSetup connection keyed by Geom, as the obsolete list below shows.
                UpstreamConnectionsObject connections = project.AddConnectedSetup("Geom", "Mesh");
                DataContainerReference geom = project.Container("Geom");
                DataContainerReference mesh = project.Container("Mesh");
                DataReference rep = project.Reference(mesh, "CAERep");
                Guid key = Guid.NewGuid();
                connections.AddConnection("MechanicalModel", mesh, rep, key);
                // A second add for the same type and container does not replace the first. The
                // count stays at 2, counting the MechanicalSetup connection, and retrieval still
                // yields key and rep.
                connections.AddConnection("MechanicalModel", mesh, null, Guid.NewGuid());

                Assert.True(connections.FindConnection("MechanicalModel", mesh));
                Assert.False(connections.FindConnection("MechanicalModel", geom));
                Assert.Equal(2, connections.GetConnectionsCount());
                Guid retrievedKey;
                DataReference retrievedEntity;
                connections.RetrieveConnection((IQueryContext)project.Host.Context, "MechanicalModel", mesh, out retrievedKey, out retrievedEntity);
                Assert.Equal(key, retrievedKey);
                Assert.Same(rep, retrievedEntity);

                // Marking Geom dead makes its MechanicalSetup connection the only obsolete one. It
                // is listed with its entity and TestProject.ConnectionKey, and removing obsolete
                // connections leaves just the MechanicalModel type.
                connections.MarkConnectionAsDead(geom);
                List<string> types;
                List<DataContainerReference> containers;
                List<DataReference> entities;
                List<Guid> keys;
                connections.RetrieveObsoleteConnections(out types, out containers, out entities, out keys);
                Assert.Equal(new[] { "MechanicalSetup" }, types);
                Assert.Equal(new[] { geom }, containers);
                Assert.Equal(new[] { rep }, entities);
                Assert.Equal(new[] { TestProject.ConnectionKey }, keys);
                connections.RemoveObsoleteConnections();
                Assert.Equal(new[] { "MechanicalModel" }, connections.GetUpstreamConnectionData().Keys);
            }
        }

        [Fact]
        public void ProcessingMarksDecideWhatIsObsolete_AndConnectionsAreRemovedBySourceOrAll()
        {
            using (TestProject project = new TestProject())
            {
                UpstreamConnectionsObject connections = project.AddConnectedSetup("Geom", "Mesh");
                DataContainerReference geom = project.Container("Geom");
                DataContainerReference mesh = project.Container("Mesh");
                connections.AddConnection("MechanicalModel", mesh, null, Guid.NewGuid());
                connections.AddConnection("MechanicalMesh", mesh, null, Guid.NewGuid());
                // After StartProcessingSources, connections not marked processed count as
                // obsolete. Here MechanicalSetup and MechanicalMesh are dropped, and only the
                // marked MechanicalModel remains.
                connections.StartProcessingSources();
                connections.MarkConnectionAsProcessed("MechanicalModel", mesh);
                connections.RemoveObsoleteConnections();
                Assert.Equal(new[] { "MechanicalModel" }, connections.GetUpstreamConnectionData().Keys);

                // Replacing the whole data with two null entries under one type yields a count of
                // 2, and the test expects the entry for mesh to read back non-null.
                connections.SetUpstreamConnectionData(new Dictionary<string, Dictionary<DataContainerReference, UpstreamConnections>>
                {
                    { "MechanicalModel", new Dictionary<DataContainerReference, UpstreamConnections> { { geom, null }, { mesh, null } } },
                });
                Assert.Equal(2, connections.GetConnectionsCount());
                Assert.NotNull(connections.GetUpstreamConnectionData()["MechanicalModel"][mesh]);
                // Removal by container takes out only the Geom entry; RemoveAllConnections then
                // empties the type map entirely.
                connections.RemoveUpstreamConnectionsForContainer(geom);
                Assert.False(connections.FindConnection("MechanicalModel", geom));
                Assert.True(connections.FindConnection("MechanicalModel", mesh));
                connections.RemoveAllConnections();
                Assert.Empty(connections.GetUpstreamConnectionData());
            }
        }

        [Fact]
        public void MarkingOrRetrievingAnUnknownConnectionThrows()
        {
            using (TestProject project = new TestProject())
            {
                // The only connection is MechanicalSetup keyed by Mesh. That makes the setup's own
                // container an unknown key, and MechanicalModel an unknown type.
                UpstreamConnectionsObject connections = project.AddConnectedSetup("Mesh", "Mesh");
                DataContainerReference sys = project.Container("SYS");
                Guid key;
                DataReference entity;
                // Assert.Throws matches the exact exception type: marking throws a plain
                // Exception, while both RetrieveConnection overloads throw ApplicationException.
                Assert.Throws<Exception>(() => connections.MarkConnectionAsProcessed("MechanicalSetup", sys));
                Assert.Throws<ApplicationException>(() => connections.RetrieveConnection(project.Host.Context, "MechanicalSetup", sys, out key, out entity));
                Assert.Throws<ApplicationException>(() => connections.RetrieveConnection((IQueryContext)project.Host.Context, "MechanicalModel", project.Container("Mesh"), out key, out entity));
            }
        }

        [Fact]
        public void ConnectionsComeBackBoundToTheReopenedContainersAndEntities()
        {
            using (TestProject project = new TestProject())
            {
                // The Geom connection is marked dead before saving. After reopening it is still
                // present with its type, entity and key, and Processed is false.
                project.AddConnectedSetup("Geom", "Mesh").MarkConnectionAsDead(project.Container("Geom"));

                project.Host.Reopen(project.Host.Save());

                UpstreamConnections connection = Addin.GetUpstreamConnections(project.Host.Context, project.Container("SYS")).GetUpstreamConnectionData()["MechanicalSetup"][project.Container("Geom")];
                Assert.Same(project.Reference(project.Container("Mesh"), "CAERep"), connection.Entity);
                Assert.Equal("MechanicalSetup", connection.Type);
                Assert.Equal(TestProject.ConnectionKey, connection.Connection);
                Assert.False(connection.Processed);
            }
        }

        [Fact]
        public void ConnectionsOfOlderVersionsMatchBaseNamesAndOldTypes()
        {
            using (TestProject project = new TestProject())
            {
                project.AddConnectedSetup("Mesh", "Mesh");
                ProjectStorage storage = project.Host.Save();
                // The mesh container was renamed since it was made; data without a Version names
                // containers by their base names, old prefixes and the old setup type.
                storage.Containers.Single(c => c.Name == "Mesh").Name = "Mesh 1";
                StoredDataObject stored = ProjectPersistDataHelper.GetDataObjectsByType(storage.Containers.Single(c => c.Name == "SYS"), DataEntityInternal.UpstreamConnectionsObject).Single();
                Dictionary<string, object> data = ProjectPersistDataHelper.ReadDataObjectCustomData(stored);
                data.Remove("Version");
                Dictionary<string, object> types = (Dictionary<string, object>)data["m_TypeToConnections"];
                // The saved MechanicalSetup entry "No0" is moved under the old SimulationSetupData
                // type, and its container types and ValueType are rewritten to the old values.
                Dictionary<string, object> saved = (Dictionary<string, object>)((Dictionary<string, object>)types["MechanicalSetup"])["No0"];
                types.Clear();
                types["SimulationSetupData"] = new Dictionary<string, object> { { "No0", saved } };
                saved["KeyDataContainerType"] = saved["ValueEntityContainerType"] = "Melviren.Simulation.Core.Addin:SimulationModel";
                saved["ValueType"] = "SimulationSetupData";
                // The entity reference string is edited to name "Mesh 1", matching the container
                // renamed in storage.
                saved["ValueEntity"] = ((string)saved["ValueEntity"]).Replace("Mesh", "Mesh 1");
                ProjectPersistDataHelper.WriteDataObjectCustomData(data, stored);

                project.Host.Reopen(storage);

                DataContainerReference mesh = project.Container("Mesh 1");
                // Reopening must map the old type back to MechanicalSetup and bind both the key
                // and the entity to "Mesh 1".
                UpstreamConnections connection = Addin.GetUpstreamConnections(project.Host.Context, project.Container("SYS")).GetUpstreamConnectionData()["MechanicalSetup"][mesh];
                Assert.Equal("MechanicalSetup", connection.Type);
                Assert.Same(project.Reference(mesh, "CAERep"), connection.Entity);
            }
        }

        [Fact]
        public void FilesToSkipAreEveryAtdFileButTheModelAndMeshData_ArchiveOnlyForOutput()
        {
            using (TestProject project = new TestProject())
            {
                List<string> skipped = new List<string>();
                // Each of two setups gets a model file named after its system plus the ATD files
                // expected to be kept. In each folder, model.ad and run/cycle.adres are the files
                // expected to be skipped.
                foreach (string system in new[] { "SYS", "SYS 1" })
                {
                    string atd = project.Host.Project.FileManager.GetActiveAddinDirectoryPath(system, "ATD");
                    project.Setup(project.AddSetup(system).ContainerReference.Name).FileName = atd + "\\" + system + ".ad";
                    Directory.CreateDirectory(Path.Combine(atd, "run"));
                    skipped.Add(Path.Combine(atd, "model.ad"));
                    skipped.Add(Path.Combine(atd, "run", "cycle.adres"));
                    // Concat(skipped) also rewrites the first system's skipped files on the second
                    // pass; WriteAllText just overwrites them with empty text.
                    foreach (string file in new[] { system + ".ad", "CAERep.xml", "PartsMesh.bin", "AssemblyMesh.bin", "IndependentMesh.bin", "MatML.xml", "CAERepOutput.xml" }.Select(f => Path.Combine(atd, f)).Concat(skipped))
                    {
                        File.WriteAllText(file, "");
                    }
                }
                // A solution container that holds no setup adds no file of its own.
                project.Host.CreateContainer(AUTODYNStringConstants.szSolutionString2, "SYS 2");
                IFullContext context = project.Host.Context;

                // Both lists are sorted before comparing, so only the set of paths matters, not
                // the order the add-in returns them in.
                Assert.Equal(skipped.OrderBy(f => f), project.Addin.GetFilesToSkipForDesignPointDuplication(context, project.Folder).OrderBy(f => f));
                Assert.Equal(skipped.OrderBy(f => f), project.Addin.GetFilesToSkipForProjectArchive(context, FileCategory.Output, project.Folder).OrderBy(f => f));
                // Output archives skip the same files as design point duplication, while the
                // default category skips none.
                Assert.Empty(project.Addin.GetFilesToSkipForProjectArchive(context, default(FileCategory), project.Folder));
            }
        }
    }
}
