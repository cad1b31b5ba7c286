namespace Zallevia.Sys.Persistance
{
    /// <summary>
    /// The one storage the program's settings are read from and written to.
    /// </summary>
    public static class StorageManager
    {
        public static IStorage Storage { get; set; }
    }
}
