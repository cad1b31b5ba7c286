/*
 * Holds the region names under which Prism regions are registered and looked up, one shared string
 * per UI area. The shell, sequence, resources, teach and CAD parts can then use matching keys. The
 * values live in static fields rather than constants, so they are read at runtime.
 */
namespace Zallevia.Sequencer.Shared.Names
{
    public class ViewNames
    {
        /// <summary>
        /// Apart from the CAD model entry, each value equals its field name without the RegionName
        /// prefix, and a region added under a literal string must match it exactly.
        /// </summary>
        public static string RegionNameUiMainLayoutRegion = "UiMainLayoutRegion";
        public static string RegionNameUiSequenceLayoutContentRegion = "UiSequenceLayoutContentRegion";
        /// <summary>
        /// Name of the Sequence View Models so that they can be injected into a Tab.
        /// </summary>
        public static string RegionNameUiSequenceRegion = "UiSequenceRegion";
        public static string RegionNameUiSelectionRegion = "UiSelectionRegion";
        public static string RegionNameUiTestRegion = "UiTestRegion";
        public static string RegionNameUiPositionTableRegion = "UiPositionTableRegion";
        public static string RegionNameUiOffsetTableRegion = "UiOffsetTableRegion";
        public static string RegionNameUiTeachRegion = "UiTeachRegion";
        public static string RegionNameUiMainContentLayout = "UiMainContentLayout";
        public static string RegionNameUiTeach3dPositionToolBarRegion = "UiTeach3dPositionToolBarRegion";
        public static string RegionNameUiEmptyGui = "UiEmptyGui";
        public static string RegionNameUiStatusBarRegion = "UiStatusBarRegion";
        public static string RegionNameUiToolBarRegion = "UiToolBarRegion";
        /// <summary>
        /// The Resources entries that follow name one region each for the kinds listed in their
        /// names, from flags through CNCs.
        /// </summary>
        public static string RegionNameUiResourcesRegion = "UiResourcesRegion";
        public static string RegionNameUiResourcesFlagsRegion = "UiResourcesFlagsRegion";
        public static string RegionNameUiResourcesIntegersRegion = "UiResourcesIntegersRegion";
        public static string RegionNameUiResourcesRealsRegion = "UiResourcesRealsRegion";
        public static string RegionNameUiResourcesInputsRegion = "UiResourcesInputsRegion";
        public static string RegionNameUiResourcesOutputsRegion = "UiResourcesOutputsRegion";
        public static string RegionNameUiResourcesTimersRegion = "UiResourcesTimersRegion";
        public static string RegionNameUiResourcesCncsRegion = "UiResourcesCncsRegion";

        /// <summary>
        /// Shell content for "content config" STEP files etc.
        /// </summary>
        public static string RegionNameUiShellContentRegion = "UiShellContentRegion";

        /// <summary>
        /// Unlike the other entries, this value keeps the RegionName prefix, so lookups must use
        /// the full string as written.
        /// </summary>
        public static string RegionNameUiCADModel = "RegionNameUiCADModel";

        public static string RegionNameUiPalleteRegion = "UiPalleteRegion";
    }
}
