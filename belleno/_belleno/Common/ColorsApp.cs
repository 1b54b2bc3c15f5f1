/*
 * Holds app-wide Xamarin.Forms colours as static properties. The static constructor sets each one,
 * either to a named colour or to one of two hex values picked by Session.ThemeDashboard.IsDark.
 * Other code only reads them.
 */
using Xamarin.Forms;

namespace _belleno.Common {
    public static partial class ColorsApp {
        /// <summary>
        /// With private setters, only code inside ColorsApp can assign these; the static
        /// constructor fills every one before the first read.
        /// </summary>
        public static Color PrimaryColorApp { get; private set; }
        public static Color LabelHeaderFlow { get; private set; }
        public static Color PrimaryColorAppLabel { get; private set; }
        public static Color PrimaryColorAppFrame { get; private set; }
        public static Color SecondaryColorApp { get; private set; }
        public static Color TertiaryColorApp { get; private set; }
        public static Color Inactive { get; private set; }
        public static Color Error { get; private set; }
        public static Color ClientActive { get; private set; }
        public static Color TextGray { get; private set; }
        public static Color TextLightGray { get; private set; }
        public static Color BellAlert { get; private set; }
        public static Color LabelDefault { get; private set; }
        /// <summary>
        /// The app's primary colour, the same as PrimaryColorApp.
        /// </summary>
        public static Color Primary => PrimaryColorApp;

        /// <summary>
        /// Colours are read from Session.ThemeDashboard.IsDark once, when the type is first used,
        /// so a later theme switch does not change them.
        /// </summary>
        static ColorsApp() {
            // Each conditional takes the first hex string when IsDark is true and the second
            // otherwise; for example, with IsDark false PrimaryColorApp becomes #27A683.
            PrimaryColorApp = Session.ThemeDashboard.IsDark ? Color.FromHex("#00FFBD") : Color.FromHex("#27A683");
            LabelHeaderFlow = Session.ThemeDashboard.IsDark ? Color.FromHex("#32E1B3") : Color.FromHex("#00563E");
            PrimaryColorAppLabel = Session.ThemeDashboard.IsDark ? Color.FromHex("#2A2E30") : Color.FromHex("#FFFFFF");
            PrimaryColorAppFrame = Session.ThemeDashboard.IsDark ? Color.FromHex("#F9D47D") : Color.FromHex("#E6AA1C");
            // SecondaryColorApp, TertiaryColorApp, ClientActive, TextGray and TextLightGray ignore
            // the theme and keep the same value in both modes.
            SecondaryColorApp = Color.Black;
            TertiaryColorApp = Color.White;

            // Inactive and Error share the same pair of colours in both modes.
            Inactive = Session.ThemeDashboard.IsDark ? Color.FromHex("#FF8480") : Color.FromHex("#FF3730");
            Error = Session.ThemeDashboard.IsDark ? Color.FromHex("#FF8480") : Color.FromHex("#FF3730");

            ClientActive = Color.White;

            TextGray = Color.Gray;
            TextLightGray = Color.LightGray;

            // In light mode BellAlert equals PrimaryColorAppFrame (#E6AA1C), while dark mode gives
            // them different values.
            BellAlert = Session.ThemeDashboard.IsDark ? Color.FromHex("#E6DD1C") : Color.FromHex("#E6AA1C");

            LabelDefault = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
        }
    }
}
