namespace Zallevia.Sys.Persistance
{
    /// <summary>
    /// Named string settings that outlive the program.
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// The value stored under <paramref name="name"/>, or <paramref name="defaultValue"/> when
        /// none is stored.
        /// </summary>
        string GetValue(string name, string defaultValue);

        void SetValue(string name, string value);
    }
}
