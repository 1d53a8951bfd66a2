/*
 * Records, for each upstream data type, which source container feeds the solution, through which
 * entity and under which connection key, and persists that map. A two-level dictionary, keyed by
 * type string and then by container reference, holds entries whose Processed flag drives a
 * mark-and-sweep. StartProcessingSources clears every flag, callers mark the connections still
 * present, RetrieveObsoleteConnections reports the unmarked ones, and RemoveObsoleteConnections
 * deletes them. Saving flattens the map into nested string-keyed dictionaries of container types
 * and names; loading resolves these back to live references and renames older stored type names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataSpecs;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.Commands;
using Melmedex.Addins.Infrastructure.StaticHelpers;
using Melmedex.Core.Persistence.ProjectImport;
using Melmedex.Core.Persistence;
using Melmedex.Utilities;
using Melmedex.Utilities.Collections;
using Melmedex.Core;
using Melmedex.Core.FileManagement;
using Melmedex.Addins.Infrastructure;
using Melmedex.Core.Addins;

namespace Melmedex.AUTODYN.DataModel
{
    /// <summary>
    /// A mutable record; its fields are public and the entries are shared by reference with anyone
    /// holding the map from GetUpstreamConnectionData.
    /// </summary>
    public sealed class UpstreamConnections
    {
        public DataReference Entity;
        public string Type; 
        public Guid Connection;
        public bool Processed;

        /// <summary>
        /// Internal, so only this assembly creates entries, and each new entry starts unprocessed.
        /// </summary>
        internal UpstreamConnections(DataReference entity, string type, Guid connection)
        {
            Entity = entity;
            Type = type;
            Connection = connection;
            Processed = false;
        }
    }

    /// <summary>
    /// The entity name is the type string that Addin.GetUpstreamConnections matches when it
    /// searches a container for this object.
    /// </summary>
    [DataEntity("MelvirenAUTODYNDataModelConnectionsUpstreamConnections", Usage = SpecUsage.Object, Exposure = ExposureLevel.Read)]
    public class UpstreamConnectionsObject : DataObject
    {
        /// <summary>
        /// Holds at most one connection for each pair of type string and container reference.
        /// </summary>
        private Dictionary<string, Dictionary<DataContainerReference, UpstreamConnections>> m_TypeToConnections;

        #region Global Methods
        public UpstreamConnectionsObject(string name, DataObjectContainer owningContainer) : base(name, owningContainer)
        {
            m_TypeToConnections = new Dictionary<string, Dictionary<DataContainerReference, UpstreamConnections>>();
        }
        public Dictionary<string, Dictionary<DataContainerReference, UpstreamConnections>> GetUpstreamConnectionData()
        {
            // Returns the live dictionary rather than a copy, so a caller's changes alter this
            // object's state directly.
            return m_TypeToConnections;
        }

        /// <summary>
        /// Injects the upstream connection data.
        /// Only used by the test code
        /// </summary>
        /// <param name="data"></param>
        public void SetUpstreamConnectionData(Dictionary<string, Dictionary<DataContainerReference, UpstreamConnections>> data)
        {
            // Merges rather than replaces. A new type is taken whole, with its inner dictionary
            // shared by reference. For a type already present, only containers not yet listed are
            // added, and existing entries are never overwritten.
            foreach (KeyValuePair<string, Dictionary<DataContainerReference, UpstreamConnections>> typeItem in data)
            {
                if (!m_TypeToConnections.ContainsKey(typeItem.Key))
                {
                    m_TypeToConnections.Add(typeItem.Key, typeItem.Value);
                }
                else
                {
                    foreach (KeyValuePair<DataContainerReference, UpstreamConnections> containerItem in typeItem.Value)
                    {
                        if (!m_TypeToConnections[typeItem.Key].ContainsKey(containerItem.Key))
                        {
                            m_TypeToConnections[typeItem.Key].Add(containerItem.Key, containerItem.Value);
                        }
                    }
                }
            }
        }
        #endregion Global Methods

        #region Connection status
        /// <summary>
        /// Adds an entry, already marked processed, only when the type and container pair is
        /// absent. When the pair already exists, nothing changes: the stored entity, key and flag
        /// stay as they are, so re-adding does not mark an existing connection during a sweep.
        /// </summary>
        public void AddConnection(string type, DataContainerReference container, DataReference entity, Guid connectionKey)
        {
            var newConnection = new UpstreamConnections(entity, type, connectionKey);
            if (!m_TypeToConnections.ContainsKey(type))
            {
                m_TypeToConnections.Add(type, new Dictionary<DataContainerReference, UpstreamConnections>());
                m_TypeToConnections[type].Add(container, newConnection);
                newConnection.Processed = true;
            }
            else
            {
                if (!m_TypeToConnections[type].ContainsKey(container))
                {
                    // This is normal when adding connections for brand-new systems, e.g. after a "Save as"
                    m_TypeToConnections[type].Add(container, newConnection);
                    newConnection.Processed = true;
                }
            }
        } // AddConnection

        public void RemoveUpstreamConnectionsForContainer(DataContainerReference container)
        {
            // Removes the container under every type. Emptied type entries stay in the map,
            // whereas RemoveInternalConnections drops them.
            foreach (var key in m_TypeToConnections.Keys)
            {
                if (m_TypeToConnections[key].ContainsKey(container))
                {
                    m_TypeToConnections[key].Remove(container);
                }
            }
        }

        public bool FindConnection(string type, DataContainerReference container)
        {
            UpstreamConnections connection = FindInternalConnection(type, container);

            if (connection == null)
            {
                return false;
            }

            return true;
        }

        private UpstreamConnections FindInternalConnection(string type, DataContainerReference container)
        {
            // Null when either the type or the container is missing.
            UpstreamConnections internalConnection = null;

            if ((m_TypeToConnections.ContainsKey(type)) &&
                (m_TypeToConnections[type].ContainsKey(container)))
            {
                internalConnection = m_TypeToConnections[type][container];
            }

            return internalConnection;
        }

        public int GetConnectionsCount()
        {
            // Totals the entries over all types; for example, two types holding one and three
            // containers give 4.
            int iCount = 0;

            foreach (var item in m_TypeToConnections.Values)
            {
                iCount += item.Count;
            }

            return iCount;
        }
        // GetConnectionsCount

        public void MarkConnectionAsProcessed(string type, DataContainerReference container)
        {
            // Unlike AddConnection, which quietly ignores cases it does not handle, a missing
            // entry here throws.
            UpstreamConnections connection = FindInternalConnection(type, container);

            if (connection == null)
            {
                throw new Exception("We should have a valid connection for the type (" + type + ") and this container (" + container + ")");
            }

            connection.Processed = true;
        } // MarkConnectionAsProcessed

        public void RemoveAllConnections()
        {
            RemoveInternalConnections(false);
        }

        /// <summary>
        /// Works in two passes because a dictionary cannot be modified while it is being
        /// enumerated. Containers to drop are gathered first and removed afterwards, and types left
        /// empty are removed after the outer loop. For example, type A with processed c1 and
        /// unprocessed c2, plus type B with only unprocessed c3, ends as A holding only c1 after an
        /// obsolete sweep.
        /// </summary>
        private void RemoveInternalConnections(bool bUseProcessedFlag)
        {
            var typesWithNoConnection = new List<string>();

            foreach (var outerKeyValue in m_TypeToConnections)
            {
                var containersToDrop = new List<DataContainerReference>();

                foreach (var innerKeyValue in outerKeyValue.Value)
                {
                    if (bUseProcessedFlag)
                    {
                        if (!innerKeyValue.Value.Processed)
                        {
                            containersToDrop.Add(innerKeyValue.Key);
                        }

                    }
                    else
                    {
                        containersToDrop.Add(innerKeyValue.Key);
                    }
                }

                foreach (DataContainerReference containerToDrop in containersToDrop)
                {
                    // Only the inner dictionary changes here, and the outer one being enumerated
                    // stays intact.
                    outerKeyValue.Value.Remove(containerToDrop);
                }

                // There are no more connections of this type to teh AUTODYN solution container
                if (outerKeyValue.Value.Count == 0)
                {
                    typesWithNoConnection.Add(outerKeyValue.Key);
                }
            }

            // Clean-up the no longer used entries from the databank
            foreach (var type in typesWithNoConnection)
            {
                m_TypeToConnections.Remove(type);
            }
        }

        public void RemoveObsoleteConnections()
        {
            RemoveInternalConnections(true);
        } // RemoveObsoleteConnections

        /// <summary>
        /// Returns the stored key and entity for the pair, or throws ApplicationException when
        /// there is none. The overload below does the same for query contexts.
        /// </summary>
        public void RetrieveConnection(IFullContext context, string type, DataContainerReference container, out Guid key, out DataReference dataEntity)
        {
            UpstreamConnections connection = FindInternalConnection(type, container);

            if (connection == null)
            {
                throw new System.ApplicationException("Failed to find the connection information. This may be because the selected system in not compatible with AUTODYN.");
            }

            key = connection.Connection;
            dataEntity = connection.Entity;
        } // RetrieveConnection

        public void RetrieveConnection(IQueryContext context, string type, DataContainerReference container, out Guid key, out DataReference dataEntity)
        {
            UpstreamConnections connection = FindInternalConnection(type, container);

            if (connection == null)
            {
                throw new System.ApplicationException("Failed to find the connection information. This may be because the selected system in not compatible with AUTODYN.");
            }

            key = connection.Connection;
            dataEntity = connection.Entity;
        } // RetrieveConnection 

        /// <summary>
        /// Fills four parallel lists, so index i in each list describes the same unprocessed
        /// connection. All four lists are empty when every connection is processed.
        /// </summary>
        public void RetrieveObsoleteConnections(out List<string> types, out List<DataContainerReference> containers, out List<DataReference> entities, out List<Guid> connections)
        {
            types = new List<string>();
            containers = new List<DataContainerReference>();
            entities = new List<DataReference>();
            connections = new List<Guid>();

            foreach (Dictionary<DataContainerReference, UpstreamConnections> containerDictionary in m_TypeToConnections.Values)
            {
                foreach (KeyValuePair<DataContainerReference, UpstreamConnections> container in containerDictionary)
                {
                    if (!container.Value.Processed)
                    {
                        types.Add(container.Value.Type);
                        containers.Add(container.Key);
                        entities.Add(container.Value.Entity);
                        connections.Add(container.Value.Connection);
                    }
                }
            }
        }
        // RetrieveObsoleteConnections
        
        public void StartProcessingSources()
        {
            // Begins a sweep; any connection not marked again before RemoveObsoleteConnections is
            // deleted.
            foreach (Dictionary<DataContainerReference, UpstreamConnections> containerDictionary in m_TypeToConnections.Values)
            {
                foreach (UpstreamConnections connection in containerDictionary.Values)
                {
                    connection.Processed = false;
                }
            }
        }
        // StartProcessingSources

        public void MarkConnectionAsDead(DataContainerReference container)
        {
            // Clears the flag for this container under every type, so the next sweep reports and
            // removes it unless it is marked again first.
            foreach (Dictionary<DataContainerReference, UpstreamConnections> containerDictionary in m_TypeToConnections.Values)
            {
                if (containerDictionary.ContainsKey(container))
                {
                    containerDictionary[container].Processed = false;
                }
            }
        }
        // MarkConnectionAsDead

        #endregion Connection status

        #region Persistence
        private static readonly int R12011 = 1;
        /// <summary>
        /// Stored format versions, in increasing order, so the loader can order them with &lt; and
        /// &lt;= checks.
        /// </summary>
        private static readonly int R12012 = 2;
        private static readonly int R1211 = 3;
        private static readonly int R1301 = 5;

        /// <summary>
        /// Written with every save; a stored map with no Version key is read as the oldest format,
        /// R12011.
        /// </summary>
        private static int CurrentVersion = R1301;

        /// <summary>
        /// Writes a Version number and a "m_TypeToConnections" dictionary mapping each type to
        /// entries keyed "No0", "No1" and so on. Each entry holds seven values: the key container's
        /// type and name, the entity container's type and name, the entity string, the type string,
        /// the GUID and the Processed flag.
        /// </summary>
        public override void AugmentPersistedData(IDictionary<string, object> dataPairs, IProtectedContext context)
        {
            base.AugmentPersistedData(dataPairs, context);

            // Add the version information
            dataPairs.Add("Version", CurrentVersion);

            Dictionary<string, object> typeToConnectionDictionary = new Dictionary<string, object>();
            dataPairs.Add("m_TypeToConnections", typeToConnectionDictionary);

            foreach (KeyValuePair<string, Dictionary<DataContainerReference, UpstreamConnections>> item in m_TypeToConnections)
            {
                Dictionary<string, object> keyDataPairs = new Dictionary<string, object>();
                typeToConnectionDictionary[item.Key] = keyDataPairs;

                // The counter produces contiguous keys from No0 to No(n-1), which the loader reads
                // by index rather than by the enumerated key.
                int i = 0;
                foreach (KeyValuePair<DataContainerReference, UpstreamConnections> subItem in item.Value)
                {
                    Dictionary<string, object> valueDataPairs = new Dictionary<string, object>();
                    keyDataPairs["No" + i.ToString()] = valueDataPairs;

                    // Containers are saved by type and name instead of by reference, so they can
                    // be found again among the live containers on load.
                    string strContainerType = context.Project.GetContainerType(subItem.Key);
                    valueDataPairs.Add("KeyDataContainerType", strContainerType);
                    valueDataPairs.Add("KeyDataContainerName", subItem.Key.Name);

                    strContainerType = context.Project.GetContainerType(subItem.Value.Entity.Container);
                    valueDataPairs.Add("ValueEntityContainerType", strContainerType);
                    valueDataPairs.Add("ValueEntityContainerName", subItem.Value.Entity.Container.Name);

                    valueDataPairs.Add("ValueEntity", subItem.Value.Entity.ToString());
                    valueDataPairs.Add("ValueType", subItem.Value.Type);
                    valueDataPairs.Add("ValueGuid", subItem.Value.Connection.ToString());
                    // Stored as the text "True" or "False" and read back with bool.Parse.
                    valueDataPairs.Add("ValueProcessed",subItem.Value.Processed.ToString());
                    i += 1;
                }
            }
        }

        /// <summary>
        /// Against save as locate the related object
        /// the objects are looked at according to their Name
        /// if Base name where use by the persist procedure
        /// 
        /// </summary>
        /// <param name="dataPairs"></param>
        /// <param name="context"></param>
        public override void ProcessAugmentedPersistedData(ReadOnlyDictionary<string, object> dataPairs, IProtectedContext context)
        {
            // Rebuilds the map from saved data. For each stored entry it resolves the key
            // container and the entity container by type and name, finds the entity among that
            // container's references by its string, and renames older type strings according to
            // the stored version.
            base.ProcessAugmentedPersistedData(dataPairs, context);

            int VersionNumber;            
            if (!dataPairs.ContainsKey("Version"))
            {
                VersionNumber = R12011;
            }
            else
            {
                // The cast requires the stored value to be a boxed int.
                VersionNumber = (int)dataPairs["Version"];
            }

            foreach (KeyValuePair<string, object> typeItem in  (Dictionary<string,object>)dataPairs["m_TypeToConnections"])
            {
                var connectionDataPairs = (Dictionary<string, object>)typeItem.Value;
                var typeItemValue = new Dictionary<DataContainerReference, UpstreamConnections>();
                

                string strDataType = typeItem.Key;
                // Formats older than R1301 stored this type under its former name, so it is
                // renamed before use.
                if (VersionNumber < R1301)
                {
                    if (strDataType == "SimulationSetupData")
                    {
                        strDataType = "MechanicalSetup";
                    }
                }

                // Add throws if the type is already present, so this expects an empty map, as left
                // by the constructor.
                m_TypeToConnections.Add(strDataType, typeItemValue);

                int i = 0;
                // The loop runs once per stored entry, but the entries are read by the index keys
                // No0, No1 and so on.
                foreach (KeyValuePair<string, object> item in connectionDataPairs)
                {
                    var valueData = (Dictionary<string, object>)connectionDataPairs["No" + i.ToString()];

                    string strDataContainerRefType = (string)valueData["KeyDataContainerType"];
                    // "Melviren." is nine characters, and Substring(8) keeps the dot, so
                    // "Melviren.X:Y" becomes "Melmedex.X:Y".
                    if(strDataContainerRefType.StartsWith("Melviren."))
                    {
                        strDataContainerRefType = "Melmedex" + strDataContainerRefType.Substring(8);
                    }
                    var containerList = new List<DataContainerReference>(context.Project.GetContainersByType(strDataContainerRefType));

                    // For formats up to R12012, simulation model containers are also looked for
                    // among the meshing add-in's containers.
                    if (VersionNumber <= R12012)
                    {
                        if (strDataContainerRefType == "Melviren.Simulation.Core.Addin:SimulationModel" ||
                            strDataContainerRefType == "Melmedex.Simulation.Core.Addin:SimulationModel")
                        {
                            strDataContainerRefType = "Melmedex.Meshing.Core.Addin:SimulationModel";                               
                            containerList.AddRange(context.Project.GetContainersByType(strDataContainerRefType));
                        }
                    }


                    string strContainerName = (string)valueData["KeyDataContainerName"];
                    
                    DataContainerReference refDataContainer =  null;
                    foreach (DataContainerReference containerReference in containerList)
                    {
                        // The oldest format matches on BaseName and later formats on Name; the
                        // first match wins, and the result stays null if nothing matches.
                        if (VersionNumber == R12011)
                        {
                            if (containerReference.BaseName == strContainerName)
                            {
                                refDataContainer = containerReference;
                                break;
                            }
                        }
                        else
                        {
                            if (containerReference.Name == strContainerName)
                            {
                                refDataContainer= containerReference;
                                break;
                            }
                        }
                    }

                    // The same resolution as above, now for the entity's container; the list is
                    // cleared and reused.
                    strDataContainerRefType = (string)valueData["ValueEntityContainerType"];
                    containerList.Clear();
                    if (strDataContainerRefType.StartsWith("Melviren."))
                    {
                        strDataContainerRefType = "Melmedex" + strDataContainerRefType.Substring(8);
                    }
                    containerList.AddRange(context.Project.GetContainersByType(strDataContainerRefType));

                    if (VersionNumber <= R12012)
                    {
                        if (strDataContainerRefType == "Melviren.Simulation.Core.Addin:SimulationModel" ||
                            strDataContainerRefType == "Melmedex.Simulation.Core.Addin:SimulationModel")
                        {
                            strDataContainerRefType = "Melmedex.Meshing.Core.Addin:SimulationModel";
                            containerList.AddRange(context.Project.GetContainersByType(strDataContainerRefType));
                        }
                    }
                
                    strContainerName = (string)valueData["ValueEntityContainerName"];                   
                    DataContainerReference valueContainer = null;
                    foreach (DataContainerReference containerReference in containerList)
                    {
                        if (VersionNumber == R12011)
                        {
                            if (containerReference.BaseName == strContainerName)
                            {
                                valueContainer = containerReference;
                                break;
                            }
                        }
                        else
                        {
                            if (containerReference.Name == strContainerName)
                            {
                                valueContainer = containerReference;
                                break;
                            }
                        }
                    }

                    IEnumerable<DataReference> dataReferences = null;
                    // Collects the resolved entity container's references under that container's
                    // read lock.
                    using (context.ContainerReadLock(valueContainer))
                    {
                        dataReferences = context.Project.GetAllDataReferences(valueContainer);
                    }

                    string strValue = (string)valueData["ValueEntity"];
                    if (VersionNumber < R1301)
                    {
                        if (strValue.Contains("SimulationSetupData"))
                        {
                            strValue = strValue.Replace("SimulationSetupData", "MechanicalSetup");
                        }
                    }

                    DataReference refData = null;
                    foreach(DataReference iRefData in dataReferences)
                    {
                        // An exact string match is tried first. For formats up to R1211, a live
                        // reference also matches when its MechanicalModel or MechanicalMesh text,
                        // renamed to SimulationModel or SimulationMesh, equals the stored string.
                        if (strValue == iRefData.ToString())
                        {
                            refData = iRefData;
                            break;
                        }

                        if (VersionNumber <= R1211)
                        {
                            // AUTODYN-3820
                            // 14.5 only
                            string strValue2 = iRefData.ToString().Replace("MechanicalModel", "SimulationModel");
                            if (strValue == strValue2)
                            {
                                refData = iRefData;
                                break;
                            }
                            strValue2 = iRefData.ToString().Replace("MechanicalMesh", "SimulationMesh");
                            if (strValue == strValue2)
                            {
                                refData = iRefData;
                                break;
                            }
                        }
                    }

                    string strValueType = (string)valueData["ValueType"];
                    if (VersionNumber < R1301)
                    {
                        if (strValueType.Contains("SimulationSetupData"))
                        {
                            strValueType = strValueType.Replace("SimulationSetupData", "MechanicalSetup");
                        }
                    }

                    // Parses the text written by Guid.ToString during save.
                    Guid refGuid = new Guid((string)valueData["ValueGuid"]);



                    // If no reference matched, the entry is created with a null entity.
                    UpstreamConnections newUpstreamConnection = new UpstreamConnections(refData, strValueType, refGuid);
                    newUpstreamConnection.Processed = bool.Parse((string)valueData["ValueProcessed"]);

                    // Entries are keyed by the live container resolved above, not by the stored
                    // name.
                    typeItemValue.Add(refDataContainer, newUpstreamConnection);

                    i += 1;
                }

            }
        }

        #endregion Persistence
    }
    // UpstreamConnectionObject
}
