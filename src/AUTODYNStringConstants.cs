/*
 * Identifiers for the AUTODYN add-in and its data entities, each entity name given both on its own
 * and prefixed with szAddinRoot and a colon. The Solution and Results entities each have a short
 * name and an Original short name; the short names match the DataEntity names AutodynSetup and
 * AutodynAnalysis.
 */
using System;

namespace Melmedex.AUTODYN.DataModel
{
    public class AUTODYNStringConstants
    {
        public const String szSource = "Melmedex.AUTODYN";
        public const String szAddinRoot = "Melmedex.AUTODYN.DataModel.Addin";

        public const String szMagicString = "AUTODYN internal string constant";
        public const String szShortSolutionString = "AutodynSetup";
        public const String szShortSolutionStringOriginal = "AUTODYN_Solution";
        public const String szSolutionString = "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Solution";
        public const String szSolutionString2 = "Melmedex.AUTODYN.DataModel.Addin:AutodynSetup";
        public const String szShortResultsStringOriginal = "AUTODYN_Results";
        public const String szShortResultsString = "AutodynAnalysis";
        public const String szResultsString = "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Results";
        public const String szShortRemapString = "AUTODYN_Remap";
        public const String szRemapString = "Melmedex.AUTODYN.DataModel.Addin:AUTODYN_Remap";
    }
}
