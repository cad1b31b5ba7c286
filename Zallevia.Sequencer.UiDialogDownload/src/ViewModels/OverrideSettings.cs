/*
 * Holds the chosen override mode and, for custom handling, a map from string keys to
 * CustomOverrideSetting entries.
 */
using System.Collections.Generic;

namespace Zallevia.Sequencer.UiDialogDownload.ViewModels
{
    public enum OverrideType
    {
        OverrideAll,
        RenameAll,
        Custom
    }

    public class OverrideSettings
    {
        public OverrideType OverrideType { get; set; }
        public Dictionary<string, CustomOverrideSetting> CustomOverrideSettings { get; set; }
    }
}
