/*
 * Declares the CAERep data entity, which carries a single mesh file reference spec and otherwise
 * relies on the DataObject base. Both persistence overrides only forward to the base
 * implementation, so no extra keys are saved or read here.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Melmedex.Core.Commands;
using Melmedex.Core.Exceptions;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataSpecs;
using Melmedex.Core.FileManagement;
using Melmedex.Core.SystemDatabase;
using Melmedex.Core.Fabric.Data;

using STATE = Melmedex.ProjectSchematic.State;
using Melmedex.ProjectSchematic.Queries;
using Melmedex.Addins.Infrastructure.StaticHelpers;
using Melmedex.Utilities.Collections;

namespace Melmedex.AUTODYN.DataModel
{
    [DataEntity("CAERep")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "suppressed until tested")]
    public class AutodynRep : DataObject
    {
        [Spec]
        public DataReference MeshFileReference;
        public AutodynRep(String name, DataObjectContainer container)
            : base(name, container, true)
        {
        }


        /// <summary>
        /// Any key added here needs a matching read in ProcessAugmentedPersistedData, since both
        /// overrides currently pass straight through to the base.
        /// </summary>
        public override void AugmentPersistedData(System.Collections.Generic.IDictionary<String, Object> dataPairs, Core.Commands.IProtectedContext context)
        {
            base.AugmentPersistedData(dataPairs, context);
        }

        public override void ProcessAugmentedPersistedData(ReadOnlyDictionary<String, Object> dataPairs, IProtectedContext context)
        {
            base.ProcessAugmentedPersistedData(dataPairs, context);
            
        }



    }
}
