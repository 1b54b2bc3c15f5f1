/*
 * Picks the store link once, when the class is first used: the Apple link on iOS, the Google Play
 * link on every other platform.
 */
using Xamarin.Forms;

namespace _belleno.Common
{
    public static class AppStore
    {
        static string GOOGLE_PLAY = "https://play.google.com/store/apps/details?id=br.com.xbelleno&hl=en_US";
        static string GOOGLE_MARKET = "market://Detail?id=br.com.xbelleno";
        static string APPLE = "https://apps.apple.com/us/app/360-jalrelin/idYOUR_APPLE_APP_ID";
        public static string STORE = (Device.RuntimePlatform == "iOS") ? APPLE : GOOGLE_PLAY;
    }
}
