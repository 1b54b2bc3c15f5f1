using System.Collections.Generic;

namespace _belleno.Common
{
    /// <summary>
    /// Routes alerts to the platform IMessage service; Show is async but awaits nothing, so callers
    /// resume before the alert finishes.
    /// </summary>
    public class Messages
    {
        public async System.Threading.Tasks.Task Show(string text, bool vibrate = false, Enums.ETypeAlert type = Enums.ETypeAlert.Warning, int seconds = 1, bool closeOthersPopUpAfter = false, bool closeOthersPopUpBefore = false)
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IMessage>().Message(text, vibrate, type, seconds,closeOthersPopUpAfter, closeOthersPopUpBefore);
        }

        public async System.Threading.Tasks.Task Show(List<string> errors, bool vibrate = false, Enums.ETypeAlert type = Enums.ETypeAlert.Warning, int seconds = 1, bool closeOthersPopUpAfter = false, bool closeOthersPopUpBefore = false)
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IMessage>().Message(errors, vibrate, type, seconds, closeOthersPopUpAfter, closeOthersPopUpBefore);
        }

        /// <summary>
        /// Shorthand that always vibrates and shows a one-second warning.
        /// </summary>
        public async System.Threading.Tasks.Task Show(string text)
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IMessage>().Message(text, true, Enums.ETypeAlert.Warning, 1);
        }
    }
}
