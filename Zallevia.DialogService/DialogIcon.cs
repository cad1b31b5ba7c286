namespace Zallevia.DialogService
{
    /// <summary>
    /// The icon a message dialog shows beside its text.
    /// </summary>
    public enum DialogIcon
    {
        Information,
        Question,
        Warning,
        Error
    }
}
