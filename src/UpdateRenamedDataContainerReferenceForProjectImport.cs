using Melmedex.Core.Persistence;
using Melmedex.Core.Persistence.ProjectImport;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Melmedex.AUTODYN.DataModel
{

/// <summary> Updates data container references when containers are renamed during project import. </summary>
public class UpdateRenamedDataContainerReferenceForProjectImport : IHandleContainerAndDirectoryRenaming
{
    /// <summary> Handles the renaming described by renaming. </summary>
    public void HandleRenaming(IContainerAndDirectoryRenaming renaming)
    {
        // this class contains data with DataContainer references. Register the data what needs updating here with the UpdateRenamedDataContainerReferencesHelper.ApplyRenames
        Dictionary<string, PropertyType> upstreamConnectionDataContainerProperties = new Dictionary<string, PropertyType>()
        {
            // key is the property name object container name, value is the property type. Only one of the object container types must be
            // specified as the property can have only want one of the type so if an Part can be both Part or Item, then pick Part as an example. 
            // If the container is defined by multiple object types then pick the "primary" type (where it is created
            { "simulationMeshContainer", PropertyType.Part }
        };
        // This map and the one below nest as container type, then entity type, then property name
        // to property type.
        Dictionary<string, Dictionary<string, PropertyType>> entityTypes = new Dictionary<string, Dictionary<string, PropertyType>>()
        {
            // Key is the type that may have the references. Value is a dictionary of properties for which likely should need to have
            // the references renamed if changed.
            // nb: Only call UpdateRenamedDataContainerReferencesHelper.ApplyRenames once for all entities
            { "AutodynSetup", upstreamConnectionDataContainerProperties}
        };
        // The container type string must match the one used in the query below, or the two passes
        // would cover different containers.
        Dictionary<string, Dictionary<string, Dictionary<string, PropertyType>>> containerTypes = new Dictionary<string, Dictionary<string, Dictionary<string, PropertyType>>>()
        {
            // Key is the container type that may have the references defined above. Value is a dictionary of the Entity types to process.
            { "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Solution", entityTypes }
        };

        // One call handles every registered entity, as the note above requires; the custom data
        // loop after it is handled separately because that data holds container names, not
        // references.
        UpdateRenamedDataContainerReferencesHelper.ApplyRenames(renaming, containerTypes);

        // now update the UpstreamConnectionsObject Custom data with the new containername mappings 
        var autodynSolutionsContainers = ProjectPersistDataHelper.GetContainersByType(renaming.IncomingBaseDpStorage, "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Solution");

        foreach (var autodynSolutionContainer in autodynSolutionsContainers)
        {
            // Only data objects of this exact type string are visited; any other type in the
            // container is left alone.
            var upstreamConnectionDataObjects = ProjectPersistDataHelper.GetDataObjectsByType(autodynSolutionContainer, "MelvirenAUTODYNDataModelConnectionsUpstreamConnections");

            foreach (var upstreamConnectionDataObject in upstreamConnectionDataObjects)
            {
                var upstreamConnectionsDictionary = ProjectPersistDataHelper.ReadDataObjectCustomData(upstreamConnectionDataObject);

                // The data is written back only when something was renamed, so containers without
                // changes are not rewritten.
                if (updateUpstreamConnectionsObjectContainers(renaming, upstreamConnectionsDictionary))
                {
                    ProjectPersistDataHelper.WriteDataObjectCustomData(upstreamConnectionsDictionary, upstreamConnectionDataObject);
                }
            }
        }
    }

    /// <summary> UpdateUpstreamConnectionsObject containers. </summary>
    /// <returns> True if customData was updated, False if not. </returns>
    private bool updateUpstreamConnectionsObjectContainers(IContainerAndDirectoryRenaming renaming, Dictionary<string, object> customData)
    {
        // Expected shape: a key starting with m_TypeToConnections holds type, then entity, then a
        // dictionary with KeyDataContainerName, ValueEntityContainerName and ValueEntity. Entries
        // of any other shape are skipped.
        bool customDataUpdated = false;
        /* Since we don't save the DataIdentifiers in the UpstreamConnectionsObject config the key is the name of the container so need
         *  to update that if it has been renamed.
         */
        foreach (var item in customData)
        {
            // StartsWith is used so every key with this prefix is handled, not just one exact
            // name.
            if (item.Key.StartsWith("m_TypeToConnections"))
            {
                if (item.Value is Dictionary<string, object> typeDictionary)
                {
                    foreach (var typeItem in typeDictionary)
                    {
                        if (typeItem.Value is Dictionary<string, object> entityDictionary)
                        {
                            foreach (var entityItem in entityDictionary)
                            {
                                if (entityItem.Value is Dictionary<string, object> stringAndValueDictionary)
                                {
                                    // Values are only changed through the indexer, never added or
                                    // removed, so the dictionaries being enumerated keep their
                                    // keys.
                                    string keyDataContainerName = string.Empty;
                                    if (stringAndValueDictionary.ContainsKey("KeyDataContainerName"))
                                    {
                                        // With 'as', a value that is not a string becomes null, so
                                        // the IsNullOrEmpty check below treats it as missing.
                                        keyDataContainerName = stringAndValueDictionary["KeyDataContainerName"] as String; // do not change this to "is" it needs to be 'as' it is needed later
                                    }

                                    if (!string.IsNullOrEmpty(keyDataContainerName))
                                    {
                                        // Names not in the renaming map stay as they are; only
                                        // renamed containers are rewritten.
                                        if (renaming.OldContainerNameToNewContainerName.TryGetValue(keyDataContainerName, out string newNameforContainer))
                                        {
                                            stringAndValueDictionary["KeyDataContainerName"] = newNameforContainer;
                                            customDataUpdated = true;
                                        }
                                        // The value side is checked on its own, even when the key
                                        // container was not renamed.
                                        string valueEntityContainerName = string.Empty;
                                        if (stringAndValueDictionary.ContainsKey("ValueEntityContainerName"))
                                        {
                                            // As above, a value that is not a string becomes null
                                            // and is skipped.
                                            valueEntityContainerName = stringAndValueDictionary["ValueEntityContainerName"] as String; // do not change this to "is" it needs to be 'as' it is needed later
                                        }
                                        if (!string.IsNullOrEmpty(valueEntityContainerName) && renaming.OldContainerNameToNewContainerName.TryGetValue(valueEntityContainerName, out newNameforContainer))
                                        {
                                            stringAndValueDictionary["ValueEntityContainerName"] = newNameforContainer;
                                            // need to update the ValueEntity as it contains 2 container names. This could be combined above however to only perform a single ContainsKey as it
                                            // is expensive however keeping these seperate for readability

                                            if (stringAndValueDictionary["ValueEntity"] is string valueEntity)
                                            {
                                                // ValueEntity embeds the container name as text: only its
                                                // first whole occurrence is the container's, so "Part 1"
                                                // inside "Part 10", a type or an entity name stays.
                                                stringAndValueDictionary["ValueEntity"] = new Regex("(?<![\\w ])" + Regex.Escape(valueEntityContainerName) + "(?![\\w ])").Replace(valueEntity, match => newNameforContainer, 1);
                                            }
                                            else
                                            {
                                                // Reached only when ValueEntity is missing or not a
                                                // string; in release builds it is skipped silently,
                                                // while the container name is still updated.
                                                System.Diagnostics.Debug.Assert(false, "should never get here as the ValueEntity will be filled in when the ConfigurationData was created and the container already found");
                                            }

                                            customDataUpdated = true;
                                        }
                                    }
                                    else
                                    {
                                        // An empty or missing key container name ends up here;
                                        // release builds leave this entry untouched.
                                        System.Diagnostics.Debug.Assert(false, "should never get here as it there will always be a issue if the container is missing");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return customDataUpdated;
    }

    /// <summary> Get the names that this class has to handle. </summary>
    public void GetNamesToHandle(GetNamesToHandleArgs getNamesToHandleArgs)
    {
        // do nothing, directory renaming is not an issue stored is unique per instance
    }
}

} // end namespace Melmedex.AUTODYN.DataModel
