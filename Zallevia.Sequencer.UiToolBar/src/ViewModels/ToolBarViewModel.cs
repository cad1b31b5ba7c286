/*
 * Defines two enums: connect dialog outcomes and a local-or-remote selection.
 */
namespace Zallevia.Sequencer.UiToolBar.ViewModels
{
    #region enums

    public enum ConnectDialogResult
    {
        Connect,
        Cancel
    }

    internal enum LocalRemoteSelection
    {
        Local,
        Remote
    }

    #endregion
}
