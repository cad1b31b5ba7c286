namespace Zallevia.Sequencer.Errors
{
    /// <summary>
    /// Results of the file management (open, save, FTP transfer).
    /// The names that mean success share one value.
    /// </summary>
    public enum FileManagementErrors
    {
        Ok = 0,
        Success = Ok,
        NoError = Ok,
        NoFileManagementErrors = Ok,
        None = Ok,
        Error,
        DownloadFailed,
        OffsetPositionError,
        ArgPositionError,
        InputError,
        OutputError,
        FlagError,
        IntError,
        RealError,
        TimerError,
        CncError,
        PrgError
    }
}
