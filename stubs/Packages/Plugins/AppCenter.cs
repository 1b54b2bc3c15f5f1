// Stand-in for the Microsoft.AppCenter packages (analytics and crash reports, services not rebuilt):
// Start accepts the app secret and the services and sends nothing.
namespace Microsoft.AppCenter
{
    using System;

    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes { }
}
