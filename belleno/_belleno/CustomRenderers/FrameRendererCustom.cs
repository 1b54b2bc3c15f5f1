/*
 * Adds nothing to Frame but an empty constructor; it only provides a separate type.
 */
using Xamarin.Forms;

namespace _belleno.CustomRenderers
{
    public class FrameRendererCustom: Frame
    {
        public FrameRendererCustom()
        {

        }
    }
}
