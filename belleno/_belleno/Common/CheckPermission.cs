/*
 * Forwards a check for the given EPermission to the platform's registered ICheckPermission
 * implementation through DependencyService.
 */
using static _belleno.Common.Enums;
using _belleno.Interface;
using Xamarin.Forms;

namespace _belleno.Common {
    public static class CheckPermission {
        public static void Check(EPermission permission) {
            DependencyService.Get<ICheckPermission>().Check(permission);
        }
    }
}
