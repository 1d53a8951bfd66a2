/*
 * Builds a project in the given folder and loads the AUTODYN add-in into it. It then creates a
 * setup container holding a solution object and a rep, plus a results container, and copies the
 * model file into the system's add-in folder, where it is registered. After a save and reopen, it
 * reads the rebuilt setup through the entity reader and prints every property, then prints the
 * files the add-in skips when a project is archived. It returns 1 when it is not given exactly two
 * arguments, and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Melmedex.AUTODYN.DataModel;
using Melmedex.Core.Addins;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.FileManagement;
using Melmedex.Core.FileManagement.Commands;

namespace Melmedex.AUTODYN.Example
{
    /// <summary>
    /// Does the host's part: a project on a folder with one AUTODYN system, saved and reopened.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Example.exe <project folder> <model .ad file>");
                return 1;
            }
            Host host = new Host(Path.GetFullPath(args[0]));
            Addin addin = new Addin();
            // The add-in is loaded before any container is made, so that container types of the
            // add-in reach it.
            host.LoadAddin(addin);
            Console.WriteLine("Add-in version: " + addin.Version);

            DataObjectContainer setupContainer = host.CreateContainer(AUTODYNStringConstants.szSolutionString2, "SYS");
            AUTODYNSolutionDataObject setup = new AUTODYNSolutionDataObject("Setup", setupContainer);
            new AutodynRep("CAERep", setupContainer);
            new AUTODYNResultsDataObject("Results", host.CreateContainer(AUTODYNStringConstants.szResultsString, "SYS 1"));
            // The folder is created under the project folder when missing. The copy overwrites a
            // model of the same name already there.
            setup.Directory = host.Project.FileManager.GetActiveAddinDirectoryPath("SYS", "ATD");
            setup.FileName = Path.Combine(setup.Directory, Path.GetFileName(args[1]));
            File.Copy(args[1], setup.FileName, true);
            // Keeping the registration reference on the setup makes the file link part of the
            // saved data.
            setup.FileReference = RegisterFileCommand.InvokeAndWait(host.Context, setup.FileName);

            // Reopening replaces every object made above with one rebuilt from the saved data, so
            // from here on values are read through the project and not through the local
            // variables.
            host.Reopen(host.Save());

            // The container was requested as szSolutionString2, but the add-in gives it the type
            // szSolutionString, as the tests check. That is why the lookup uses szSolutionString.
            // Single throws unless exactly one such container exists.
            DataContainerReference reopened = host.Project.GetContainersByType(AUTODYNStringConstants.szSolutionString).Single();
            DataReference entity = host.Project.GetAllDataReferences(reopened).Single(r => r.Type == AUTODYNSolutionDataObjectEntityReader.TypeString);
            AUTODYNSolutionDataObjectEntityReader reader = new AUTODYNSolutionDataObjectEntityReader(entity, host.Project);
            Console.WriteLine("Reopened setup:");
            foreach (PropertyInfo property in typeof(AUTODYNSolutionDataObjectEntityReader).GetProperties())
            {
                Console.WriteLine("  " + property.Name + " = " + property.GetValue(reader));
            }
            Console.WriteLine("Files to skip for the project archive:");
            foreach (string file in addin.GetFilesToSkipForProjectArchive(host.Context, FileCategory.Output, host.Folder))
            {
                Console.WriteLine("  " + file);
            }
            host.UnloadAddin(addin);
            return 0;
        }
    }
}
