namespace _belleno.Fonts
{
    /// <summary>
    /// Glyphs of the Material Icons font (FontFamily "MaterialIconsRegular") named in XAML.
    /// </summary>
    public static class MaterialIcons
    {
        /// <summary>close (U+E5CD)</summary>
        public const string closekey = "\ue5cd";
        /// <summary>error_outline (U+E001), the alert in a circle outline</summary>
        public const string alertcircleoutline = "\ue001";
    }
}
