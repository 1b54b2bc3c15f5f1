/*
 * Resolves the platform IStatusBarColor through DependencyService and calls its Set method.
 */
namespace _belleno.Common
{
    public class StatusBarColor
    {
        public static void SetStatusBarColor()
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IStatusBarColor>().Set();
        }
    }
}
