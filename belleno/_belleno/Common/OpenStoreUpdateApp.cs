/*
 * Resolves the platform IOpenAppStore through DependencyService and asks it to open the store.
 */
namespace _belleno.Common
{
    public class OpenStoreUpdateApp
    {
        public static void OpenStore()
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IOpenAppStore>().OpenStore();
        }
    }
}
