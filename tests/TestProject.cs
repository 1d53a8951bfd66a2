/*
 * Builds a project in a fresh temporary folder, loads the add-in into the host, and offers helpers
 * that add setup, mesh and geometry containers and then find containers, setups and data
 * references by name. The lookups depend on each name being unique across the four container types
 * searched. Dispose removes the folder and everything in it.
 */
using System;
using System.IO;
using System.Linq;
using Melmedex.AUTODYN.DataModel;
using Melmedex.Core.Addins;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;

// Addin.CommandContext and the current context are static.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Melmedex.AUTODYN.DataModel.Tests
{
    /// <summary> A project in a folder of its own, with the add-in loaded by the stand-in host. </summary>
    internal sealed class TestProject : IDisposable
    {
        public const string MeshType = "Melmedex.Meshing.Core.Addin:SimulationModel";

        /// <summary> The key of the connection that AddConnectedSetup adds. </summary>
        public static readonly Guid ConnectionKey = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

        public TestProject()
        {
            // The "N" format writes the Guid as 32 hex digits with no hyphens, so every instance
            // gets its own folder name.
            Folder = Path.Combine(Path.GetTempPath(), "autodyn-test-" + Guid.NewGuid().ToString("N"));
            Host = new Host(Folder);
            Addin = new Addin();
            Host.LoadAddin(Addin);
        }

        public string Folder { get; }

        public Host Host { get; }

        public Addin Addin { get; }

        public DataObjectContainer AddSetup(string name)
        {
            DataObjectContainer container = Host.CreateContainer(AUTODYNStringConstants.szSolutionString2, name);
            new AUTODYNSolutionDataObject("Setup", container);
            return container;
        }

        /// <summary>
        /// A setup "SYS" on the mesh container valueContainer, with an upstream "MechanicalSetup"
        /// connection keyed by keyContainer (the same, or a "Geometry" container) to its entity "Rep".
        /// </summary>
        public UpstreamConnectionsObject AddConnectedSetup(string keyContainer, string valueContainer)
        {
            DataObjectContainer setup = AddSetup("SYS");
            DataObjectContainer value = Host.CreateContainer(MeshType, valueContainer);
            new AutodynRep("Rep", value);
            // With equal names the key is the mesh container itself. AddConnectedSetup("Geo",
            // "Mesh") instead also creates a "Geometry" container named "Geo" and uses that as the
            // key.
            DataContainerReference key = keyContainer == valueContainer ? value.ContainerReference : Host.CreateContainer("Geometry", keyContainer).ContainerReference;
            UpstreamConnectionsObject connections = new UpstreamConnectionsObject("Connections", setup);
            // Reference needs exactly one data object of type "CAERep" in the mesh container,
            // because Single throws on none or on several.
            connections.AddConnection("MechanicalSetup", key, Reference(value.ContainerReference, "CAERep"), ConnectionKey);
            // Setup("SYS") finds the setup container again by name, so this line only works after
            // AddSetup("SYS") above.
            Setup("SYS").simulationMeshContainer = value.ContainerReference;
            return connections;
        }

        public DataContainerReference Container(string name)
        {
            // Single throws if no container, or more than one, across these four types has the
            // name.
            return Host.Project.GetContainersByType(AUTODYNStringConstants.szSolutionString)
                .Concat(Host.Project.GetContainersByType(AUTODYNStringConstants.szResultsString))
                .Concat(Host.Project.GetContainersByType(MeshType))
                .Concat(Host.Project.GetContainersByType("Geometry"))
                .Single(c => c.Name == name);
        }

        public AUTODYNSolutionDataObject Setup(string name)
        {
            return Addin.GetSolutionDataObjectFromContainerRef(Host.Project, Container(name));
        }

        public DataReference Reference(DataContainerReference container, string type)
        {
            return Host.Project.GetAllDataReferences(container).Single(r => r.Type == type);
        }

        public void Dispose()
        {
            if (Directory.Exists(Folder))
            {
                // The recursive flag deletes files and subfolders too; an empty-only delete would
                // fail once files exist.
                Directory.Delete(Folder, true);
            }
        }
    }
}
