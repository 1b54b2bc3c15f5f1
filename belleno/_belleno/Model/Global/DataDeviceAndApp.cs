namespace _belleno.Model.Global
{
    /// <summary>
    /// Screen size in device-independent units and the app version, filled by the platform.
    /// </summary>
    public class DataDeviceAndApp
    {
        public double screenWidth { get; set; }
        public double screenHeight { get; set; }
        public string appVersion { get; set; }
    }
}
