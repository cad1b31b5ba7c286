namespace Zallevia.DialogService
{
    /// <summary>
    /// Settings of an open or save file dialog. <see cref="FileName"/> holds the chosen file once
    /// the dialog was accepted.
    /// </summary>
    public class FileDialogViewModel
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string Filter { get; set; }

        public string FileName { get; set; }

        public bool CheckFileExists { get; set; }

        public bool CheckPathExists { get; set; }

        public bool AddExtension { get; set; }
    }
}
