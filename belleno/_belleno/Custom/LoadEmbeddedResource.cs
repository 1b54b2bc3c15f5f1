/*
 * Reads images and fonts embedded in this assembly through SkiaSharp. Each method builds a
 * manifest resource name from a fixed prefix, a name and a file extension. It then decodes the
 * stream inside a using block.
 */
using System.Reflection;
using SkiaSharp;
using static _belleno.Common.Enums;

namespace _belleno.Custom
{
    public class LoadEmbeddedResource
    {
        /// <summary>
        /// Bank images are named by the enum's numeric value, so value 1 resolves to
        /// "_belleno.Image.Bank1.jpg".
        /// </summary>
        public SKBitmap LoadImage(EBanco CodeBank)
        {
            string resourceID= $"_belleno.Image.Bank"+ (int)CodeBank+".jpg";
            // Resources come from the assembly that defines this class.
            var assembly = GetType().GetTypeInfo().Assembly;
            // The stream is disposed as soon as the using block exits. A name that matches no
            // resource gives a null stream.
            using (var stream = assembly.GetManifestResourceStream(resourceID))
            {
                return SKBitmap.Decode(stream);
            }
        }

        public SKBitmap LoadImage(string image)
        {
            // A name of "logo" resolves to "_belleno.Image.logo.png". Only PNG files are looked up
            // here.
            string resourceID = $"_belleno.Image."+ image + ".png";
            var assembly = GetType().GetTypeInfo().Assembly;
            using (var stream = assembly.GetManifestResourceStream(resourceID))
            {
                return SKBitmap.Decode(stream);
            }
        }

        public SKTypeface LoadFont(string fontName)
        {
            // A name of "Arial" resolves to "_belleno.Fonts.Arial.ttf". Only TTF files are looked
            // up here.
            string resourceID = $"_belleno.Fonts." + fontName + ".ttf";
            var assembly = GetType().GetTypeInfo().Assembly;
            using (var stream = assembly.GetManifestResourceStream(resourceID))
            {
                return SKTypeface.FromStream(stream);
            }
        }
    }
}
