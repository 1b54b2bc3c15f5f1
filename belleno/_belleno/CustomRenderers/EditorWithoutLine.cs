/*
 * Adds nothing to Editor; it only gives the control its own type.
 */
using Xamarin.Forms;

namespace _belleno.CustomRenderers
{
    public class EditorWithoutLine : Editor
    {

    }
}
