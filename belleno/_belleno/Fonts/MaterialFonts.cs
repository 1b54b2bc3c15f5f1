namespace _belleno.Fonts
{
    /// <summary>
    /// Glyphs of the Material Icons font (FontFamily "MaterialIconsRegular") named in XAML.
    /// </summary>
    public static class MaterialFonts
    {
        /// <summary>close (U+E5CD)</summary>
        public const string Close = "\ue5cd";
    }
}
