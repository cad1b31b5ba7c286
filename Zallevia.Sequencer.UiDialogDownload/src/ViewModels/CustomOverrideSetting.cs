namespace Zallevia.Sequencer.UiDialogDownload.ViewModels
{
    /// <summary>
    /// Value of <see cref="OverrideSettings.CustomOverrideSettings"/>; the choice per project is
    /// made in the <see cref="RenameSettingsViewModel"/>.
    /// </summary>
    public class CustomOverrideSetting
    {
    }
}
