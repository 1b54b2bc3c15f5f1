namespace _belleno.Model.Global
{
    /// <summary>
    /// A file written on the device (FullPath, in Folder) or offered by the server (Pdf, an
    /// address to open). HasError marks a failed creation or download, with the reason in Error.
    /// </summary>
    public class FileView
    {
        public string FileName { get; set; }
        public string Folder { get; set; }
        public string FullPath { get; set; }
        public string Pdf { get; set; }
        public bool HasError { get; set; }
        public string Error { get; set; }
    }
}
