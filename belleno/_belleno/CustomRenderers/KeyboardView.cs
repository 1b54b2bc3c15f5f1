/*
 * Adds nothing to Grid; it only gives the layout its own type.
 */
using Xamarin.Forms;

namespace _belleno.CustomRenderers
{
    public class KeyboardView : Grid
    {
    }
}
