using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Prism.Events
{
    /// <summary>
    /// Application is getting exit, please perform the cleanup if any
    /// </summary>
    public class ApplicationExitEvent : PubSubEvent<string> { }
}
