namespace Zallevia.Sequencer.Shared.ServiceDefinitions
{
    /// <summary>
    /// Service for showing shell related stuff like the content area.
    /// </summary>
    public interface IShellService
    {
        /// <summary>
        /// Shows shell content for the location given as a uri string.
        /// </summary>
        void ShowShell(string uri);
    }
}
