/*
 * Checks that importing a saved project into one that already holds containers of the same names
 * keeps a setup bound to its renamed containers. Each test fills a source and a target TestProject
 * and passes the source's Host.Save storage to the target's Host.Import. It then looks containers
 * up by the names they should have afterwards. Assert.Same demands the very reference objects the
 * target project hands out, and RetrieveEntity reads the entity stored under a setup's
 * MechanicalSetup connection for a given key container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.AUTODYN.DataModel;
using Melmedex.Core.DataModel;
using Melmedex.Core.Persistence;
using Xunit;

namespace Melmedex.AUTODYN.DataModel.Tests
{
    public class ImportTests
    {
        [Fact]
        public void AnImportedSetupFollowsItsRenamedContainers()
        {
            // "Rep" also stands in the entity's type and name: only the container's is renamed.
            foreach (string name in new[] { "Mesh", "Rep" })
            {
                using (TestProject source = new TestProject())
                using (TestProject target = new TestProject())
                {
                    // Giving both projects the same setup makes every imported container collide,
                    // so each gets the suffix " 1": for "Mesh" the imported setup is "SYS 1" and
                    // its mesh "Mesh 1".
                    source.AddConnectedSetup(name, name);
                    target.AddConnectedSetup(name, name);

                    target.Host.Import(source.Host.Save());

                    DataContainerReference mesh = target.Container(name + " 1");
                    Assert.Same(mesh, target.Setup("SYS 1").simulationMeshContainer);
                    Assert.Same(target.Reference(mesh, "CAERep"), RetrieveEntity(target, "SYS 1", mesh));
                }
            }
        }

        [Fact]
        public void ConnectionDataIsWrittenBackOnlyWhenItNamesARenamedContainer()
        {
            using (TestProject source = new TestProject())
            using (TestProject target = new TestProject())
            {
                source.AddConnectedSetup("Mesh", "Mesh");
                ProjectStorage storage = source.Host.Save();
                StoredDataObject connections = storage.Containers.Single(c => c.Name == "SYS").DataObjects.Single(o => o.Type == DataEntityInternal.UpstreamConnectionsObject);
                Dictionary<string, object> saved = connections.CustomData;
                // Only the setup name collides here, so "SYS" arrives as "SYS 1" while "Mesh"
                // keeps its name.
                target.AddSetup("SYS");

                target.Host.Import(storage);

                // Assert.Same requires the stored dictionary instance to be left in place, not
                // replaced by a rewritten copy.
                Assert.Same(saved, connections.CustomData);
                Assert.Same(target.Reference(target.Container("Mesh"), "CAERep"), RetrieveEntity(target, "SYS 1", target.Container("Mesh")));
            }
        }

        [Fact]
        public void ARenamedValueContainerIsRenamedInsideTheValueEntity()
        {
            using (TestProject source = new TestProject())
            using (TestProject target = new TestProject())
            {
                source.AddConnectedSetup("Geom", "Mesh");
                // A bare mesh container in the target renames only the imported "Mesh" to "Mesh
                // 1". "Geom" and "SYS" keep their names, so the entity's container changes while
                // the key does not.
                target.Host.CreateContainer(TestProject.MeshType, "Mesh");

                target.Host.Import(source.Host.Save());

                Assert.Same(target.Reference(target.Container("Mesh 1"), "CAERep"), RetrieveEntity(target, "SYS", target.Container("Geom")));
            }
        }

        private static DataReference RetrieveEntity(TestProject project, string setup, DataContainerReference key)
        {
            Guid connection;
            DataReference entity;
            Addin.GetUpstreamConnections(project.Host.Context, project.Container(setup)).RetrieveConnection(project.Host.Context, "MechanicalSetup", key, out connection, out entity);
            return entity;
        }
    }
}
