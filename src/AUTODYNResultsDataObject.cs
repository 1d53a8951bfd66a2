/*
 * Holds the persisted state of the AUTODYN analysis entity: an integer state, a component state
 * and a duplicating flag. Saving writes all three into the persisted key/value pairs before the
 * base class adds its own, and loading reads them back before the base class loads its data. Only
 * the duplicating flag is treated as optional on load.
 */
using System;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataSpecs;
using Melmedex.Core.SystemDatabase;

using STATE = Melmedex.ProjectSchematic.State;

namespace Melmedex.AUTODYN.DataModel
{
    [DataEntity("AutodynAnalysis", DeprecatedAlias = "Autodyn_Results", JournalVariableName="AutodynAnalysis", Exposure = ExposureLevel.ReadOnly)]
    public class AUTODYNResultsDataObject : DataObject
    {
        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly,IsPersistent = true)]
        public int iState;
        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly, IsPersistent = true, IsParameterizable = false)]
        public ProjectSchematic.Queries.ComponentState _resultsState;

        [Spec(Access = SpecAccess.Full, Usage = SpecUsage.Output, Exposure = ExposureLevel.ReadOnly)]
        public bool bDuplicating;

        public AUTODYNResultsDataObject(String name, DataObjectContainer container)
            : base(name, container, true)
        {
            // Stays -1 until a load copies the saved IState value in.
            iState = -1;
            _resultsState = new ProjectSchematic.Queries.ComponentState(STATE.Unknown, "");
            bDuplicating = false;
        }

        public override void AugmentPersistedData(System.Collections.Generic.IDictionary<String, Object> dataPairs, Core.Commands.IProtectedContext context)
        {
            dataPairs.Add("IState", iState);
            // Only the enum value is saved, as an int; the component state's description is not
            // written, so after a load it keeps the empty string set in the constructor.
            dataPairs.Add("ResultsState", (int)_resultsState.State);
            dataPairs.Add("IsDuplicating", bDuplicating);
            base.AugmentPersistedData(dataPairs, context);
        }

        public override void ProcessAugmentedPersistedData(Utilities.Collections.ReadOnlyDictionary<String, Object> dataPairs, Core.Commands.IProtectedContext context)
        {
            
            iState = (int)dataPairs["IState"];
            _resultsState.State = (STATE)dataPairs["ResultsState"];
            // IsDuplicating is the only optional key here: data without it keeps the constructor's
            // false, while IState and ResultsState are read without a presence check.
            if (dataPairs.ContainsKey("IsDuplicating"))
            {
                bDuplicating = (bool)dataPairs["IsDuplicating"];
            }
            base.ProcessAugmentedPersistedData(dataPairs, context);
            
        }
    }
}
