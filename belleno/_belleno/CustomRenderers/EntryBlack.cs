/*
 * Adds nothing to Entry; it only gives the control its own type.
 */
using Xamarin.Forms;

namespace _belleno.CustomRenderers
{
    public class EntryBlack : Entry
    {
    }
}
