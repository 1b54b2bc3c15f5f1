namespace _belleno.Model.Global
{
    /// <summary>
    /// Last known device position, as text.
    /// </summary>
    public class LocationViewModel
    {
        public string Longitude { get; set; }
        public string Latitude { get; set; }
    }
}
