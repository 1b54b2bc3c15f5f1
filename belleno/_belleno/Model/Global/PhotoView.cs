namespace _belleno.Model.Global
{
    /// <summary>
    /// A photo being shown, replaced or removed: Source is the image, Photoid names the slot.
    /// </summary>
    public class PhotoView
    {
        public string Photoid { get; set; }
        public string Source { get; set; }
        public bool TakePhotoCam { get; set; }
        public bool DeletePhoto { get; set; }
    }
}
