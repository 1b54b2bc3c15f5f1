/*
 * Adds nothing to DatePicker; it only gives the control its own type.
 */
namespace _belleno.CustomRenderers
{
    public class DatePickerSystem : Xamarin.Forms.DatePicker
    {
     
    }
}
